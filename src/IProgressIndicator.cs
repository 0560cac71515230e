/*
 * Contract for reporting progress as a number and text, and resetting it.
 */
namespace BRATAZO.Dalie64PlugIn
{
    public interface IProgressIndicator
    {
        void SetProgressValue(int value);
        void SetProgressText(string value);
        void ResetProgressIndicator();
    }
}
