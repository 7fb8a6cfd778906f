/*
 * Vibration device position, either Left or Right; None is the zero default.
 */
namespace Dandara.Rumble
{
    public enum SerializedVibrationDevicePosition
    {
        None, Left, Right
    }
}
