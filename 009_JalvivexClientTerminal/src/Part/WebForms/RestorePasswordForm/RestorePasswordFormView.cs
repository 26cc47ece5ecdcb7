/*
 * Restore password window that opens at 450 by 400, with a minimum height of 400 × 0.75 = 300.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms.RestorePasswordForm
{
    public class RestorePasswordFormView : BaseWebFormView
    {
        public RestorePasswordFormView()
        {
            const int width = 450;
            const int height = 400;

            this.MinWidth = width;
            this.MinHeight = height * 0.75;
            this.Width = width;
            this.Height = height;
        }
    }
}
