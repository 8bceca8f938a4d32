// An item button of an icon bar: a ButtonInput that the input profiles and the slots deselect.
public class ButtonDragInput : ButtonInput
{
}
