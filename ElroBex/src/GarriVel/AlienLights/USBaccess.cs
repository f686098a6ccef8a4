/*
 * PollInput opens a fresh LEDcontrol with default ids, storing one status reply in buf and success
 * in status.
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
			LEDcontrol AlienFx = new LEDcontrol();

			this.buf    = new byte[9];
			this.vid    = AlienFx.VendorId;
			this.pid    = AlienFx.ProductId;

			this.status = AlienFx.ReadUSBStatus(out this.buf);
		}
	}
}
