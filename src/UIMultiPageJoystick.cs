/*
 * Swipes the pages of a MultiPage, either from two joystick buttons or when a page's
 * ToggleSelector reports the end of its toggle loop. While a page change is underway, every page's
 * UIToggleSelectorJoystick has its input turned off. It is turned back on when the change
 * completes.
 */
using UnityEngine;

[RequireComponent(typeof(MultiPage))]
public class UIMultiPageJoystick : UIInputEnable
{
    MultiPage _multiPage;
    [SerializeField]
    private UnityEngine.KeyCode _swipeLeftButton = UnityEngine.KeyCode.JoystickButton4;
    [SerializeField]
    private UnityEngine.KeyCode _swipeRightButton = UnityEngine.KeyCode.JoystickButton5;

    void Awake()
    {
        if(_multiPage == null)_multiPage = GetComponent<MultiPage>();

        _multiPage.OnMapStartChange += OnMapStartChange;
        _multiPage.OnMapChaged += OnMapChaged;

        foreach( var page in _multiPage.pages)
        {
            var togglePageJoystick = page.GetComponent<ToggleSelector>();
            if( togglePageJoystick != null )
                togglePageJoystick.OnEndOfToggleLoop += OnEndOfToggleLoop;
        }
    }

    void OnMapChaged()
    {
        ActivateUIToggleSelectorJoystick(true);
    }

    void OnMapStartChange( int obj )
    {
        ActivateUIToggleSelectorJoystick(false);
    }

    void OnEndOfToggleLoop( ToggleSelector.Direction direction )
    {
        // Left and Right map straight to swipes, and any other direction value is ignored.
        switch(direction)
        {
            case ToggleSelector.Direction.Left:
                _multiPage.SwipeLeft();
                break;
            case ToggleSelector.Direction.Right:
                _multiPage.SwipeRight();
                break;
        }
    }

    void ActivateUIToggleSelectorJoystick( bool activate )
    {
        foreach(var page in _multiPage.pages)
        {
            var toggleSlector = page.GetComponent<UIToggleSelectorJoystick>();
            if( toggleSlector )
                toggleSlector.enableInput = activate;
        }
    }

    protected override void Update_Impl()
    {
        // Button presses made during the page animation are dropped rather than starting another
        // swipe.
        if( _multiPage.isAnimated )
            return;

        // GetKeyDown together with the else-if gives one swipe per press, with left winning if
        // both buttons go down in the same frame.
        if( Joystick.GetKeyDown(_swipeLeftButton) )
            _multiPage.SwipeLeft();
        else if( Joystick.GetKeyDown(_swipeRightButton) )
            _multiPage.SwipeRight();
    }
}
