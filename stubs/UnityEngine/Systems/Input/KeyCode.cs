// Stand-in for Unity's KeyCode: the keys and pad buttons the game asks about, with the engine's numbers.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton4 = 334,
        JoystickButton5 = 335
    }
}
