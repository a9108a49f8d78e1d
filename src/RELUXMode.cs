/*
 * Four operating modes numbered explicitly from 0 to 3, with M_OFF as the default value.
 */
namespace WELDEREN
{
    internal enum RELUXMode
    {
        M_OFF = 0,
        M_WHITE = 1,
        M_MANUAL = 2,
        M_AUTO_EF = 3
    };
}
