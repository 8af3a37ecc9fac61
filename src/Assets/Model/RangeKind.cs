/*
 * Three range sizes numbered from 1, so the default value 0 names no member.
 */
namespace Assets.Model
{
    public enum RangeKind { Small = 1, Medium, Big }
}
