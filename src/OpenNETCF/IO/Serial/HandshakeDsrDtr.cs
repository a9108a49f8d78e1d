/*
 * Serial settings profile for DSR/DTR hardware flow control: output waits on DSR, DTR is driven as
 * the handshake line, RTS stays on and XON/XOFF is off.
 */
namespace OpenNETCF.IO.Serial
{
    public class HandshakeDsrDtr : DetailedPortSettings
    {
        protected override void Init()
        {
            base.Init();
            this.OutCTS = false;
            this.OutDSR = true;
            this.OutX = false;
            this.InX = false;
            this.RTSControl = RTSControlFlows.enable;
            this.DTRControl = DTRControlFlows.handshake;
            this.TxContinueOnXOff = true;
            this.DSRSensitive = false;
        }
    }
}
