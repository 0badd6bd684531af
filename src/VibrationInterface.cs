/*
 * Declares a single parameterless Vibration call with no result.
 */
namespace App1
{
    public interface VibrationInterface
    {
        void Vibration();
    }
}
