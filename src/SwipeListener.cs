/// <summary>
/// Receiver of a Swipe's touches: SwipeUpdate while a touch moves, answering true once it has used
/// the touch; SwipeEnd when a touch it never used ends.
/// </summary>
public interface SwipeListener
{
    bool SwipeUpdate(SwipeInfo swipe);
    void SwipeEnd(SwipeInfo swipe);
}
