// The answers of a Yes/No dialog, as Popup_CommonDialog writes them (GUIManager.SetDialogSelect).
public class MessageDialog
{
	/// <summary>
	/// Compared as int with GUIManager.GetDialogSelect(), so the values must stay as they are.
	/// </summary>
	public enum COMMAND
	{
		YES = 0,
		NO = 1,
	}
}
