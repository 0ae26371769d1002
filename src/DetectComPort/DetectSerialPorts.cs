/*
 * Declares an empty class with no fields or methods.
 */
using System.IO.Ports;

namespace DetectComPort
{
	public class DetectSerialPorts
	{
	}	
}
