/*
 * A plain record that pairs a command string with an integer type code and a timeout.
 */
namespace WELDEREN
{
    internal struct ASCIIWriteCommand
    {
        public int Typ;
        public string Command;
        public int Timeout;
    }
}
