// Stand-in for NGUI's UIScrollBar: a slider that follows a scroll view.
public class UIScrollBar : UISlider
{
}
