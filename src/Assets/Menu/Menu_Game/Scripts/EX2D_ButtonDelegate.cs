// Callbacks an EX2D_Button sends to its EX2D_GUIController: pressed, and touched every frame.
public delegate void OnButtonPressedDelegate(EX2D_Button button);
public delegate void OnButtonTouchedDelegate(EX2D_Button button);
