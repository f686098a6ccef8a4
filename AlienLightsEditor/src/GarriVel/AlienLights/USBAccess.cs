/*
 * Polls the lights device once: PollInput creates an LEDcontrol with default ids, requests a
 * status report, and keeps the success flag and the 9-byte reply.
 */
namespace GarriVel.AlienLights
{
    public class USBaccess
	{
		public bool status;        
        public byte[] buf;
        public int vid;
        public int pid;

        public void PollInput()
        {
            LEDcontrol LightsDevice = new LEDcontrol();

            buf = new byte[9];
            vid = LightsDevice.VendorId;
            pid = LightsDevice.ProductId;

            status = LightsDevice.ReadUSBStatus(out buf);
        }
	}
}
