/*
 * Serial settings profile for XON/XOFF software flow control in both directions, using characters
 * 0x11 and 0x13, with RTS and DTR held on and no hardware handshake.
 */
namespace OpenNETCF.IO.Serial
{
    public class HandshakeXonXoff : DetailedPortSettings
    {
        protected override void Init()
        {
            base.Init();
            this.OutCTS = false;
            this.OutDSR = false;
            this.OutX = true;
            this.InX = true;
            this.RTSControl = RTSControlFlows.enable;
            this.DTRControl = DTRControlFlows.enable;
            this.TxContinueOnXOff = true;
            this.DSRSensitive = false;
            this.XonChar = (char)0x11;
            this.XoffChar = (char)0x13;
        }
    }
}
