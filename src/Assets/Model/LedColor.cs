/*
 * Four LED colours, from Red to Orange, with the default values 0 to 3.
 */
namespace Assets.Model
{
    public enum LedColor
    {
        Red, Green, Yellow, Orange
    }
}
