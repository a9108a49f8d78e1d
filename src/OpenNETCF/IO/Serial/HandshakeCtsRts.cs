/*
 * Serial settings profile for RTS/CTS hardware flow control: output waits on CTS, RTS is driven as
 * the handshake line, DTR stays on and XON/XOFF is off.
 */
namespace OpenNETCF.IO.Serial
{
    public class HandshakeCtsRts : DetailedPortSettings
    {
        protected override void Init()
        {
            base.Init();
            this.OutCTS = true;
            this.OutDSR = false;
            this.OutX = false;
            this.InX = false;
            this.RTSControl = RTSControlFlows.handshake;
            this.DTRControl = DTRControlFlows.enable;
            this.TxContinueOnXOff = true;
            this.DSRSensitive = false;
        }
    }
}
