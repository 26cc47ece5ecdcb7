/*
 * Withdraw window with a default size of 700 by 500.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms.WithdrawForm
{
    public class WithdrawFormView : BaseWebFormView
    {
        public WithdrawFormView()
        {
            this.Width = 700;
            this.Height = 500;
        }
    }
}
