// Stand-in for the phone's vibrator (a device): it only counts how often it was asked to vibrate.
namespace App1.Host
{
    public class Vibration : VibrationInterface
    {
        public int Count { get; private set; }

        void VibrationInterface.Vibration()
        {
            Count++;
        }
    }
}
