using UnityEngine;

// Singleton base used by DebugMenu; the same rules as EL_Singleton.
public abstract class EL_ProtectSingleton<T> : EL_Singleton<T> where T : EL_ProtectSingleton<T>
{
}
