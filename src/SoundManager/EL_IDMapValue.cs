// A value that knows its own key (SoundManager's sound table entries).
public interface EL_IDMapValue<T>
{
	T GetID();
}
