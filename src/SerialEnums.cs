/*
 * Repeats the serial setting enums inside this namespace with the same members and values; code
 * that imports both this namespace and OpenNETCF.IO.Serial must qualify names such as Parity to
 * avoid an ambiguous reference.
 */
namespace WELDEREN
{
    public enum Parity
    {
        none        = 0,
        odd         = 1,
        even        = 2,
        mark        = 3,
        space       = 4
    };

    public enum StopBits
    {
        one,
        onePointFive,
        two
    }

    public enum Handshake
    {
        none,
        XonXoff,
        CtsRts,
        DsrDtr
    }

    public enum RTSControlFlows
    {
        disable,
        enable,
        handshake,
        toggle
    }

    public enum DTRControlFlows
    {
        disable,
        enable,
        handshake
    }
}
