/*
 * Blend modes stored as a signed byte, which lets NONE take the value -1.
 */
namespace Common;

public enum BlendMode : sbyte
{
    NONE = -1,
    NORMAL = 0,
    LIGHT = 1,
    LIGHTINV = 2,
    INVNORMAL = 3,
    INVLIGHT = 4,
    INVLIGHTINV = 5,
    INVCOLOR = 6,
    INVBACKGROUND = 7,
    PREMULTIPLIED = 8,
    SOURCECOLOUR = 9,
    INVDESTCOLOUR = 10,
}
