/*
 * Shows a splash window on its own background STA thread and lets other threads update it. Show
 * starts that thread and blocks until the form exists. Close, SetActionText and the interaction
 * block each require Show first, and each hands its work to the form through Invoke.
 * PossibleInteractionBlock clears the form's topmost flag and returns a handle whose Dispose sets
 * it again. While the handle lives, an optional interruptor hides the form and shows it again
 * around its interruptions.
 */
using System;
using System.Threading;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.Splash
{
	public class SplashFormService : ISplashFormService
	{
		private readonly UIThreadHelper uiHelper;
		private readonly Thread uiThread;
		private SplashWpfForm splashForm;
		private readonly object showFormSync = new object();

		public SplashFormService()
		{
			uiHelper = new UIThreadHelper();
			uiThread = new Thread(Run)
			{
				IsBackground = true,
				Name = "Splash form message loop"
			};
			// WPF windows need an STA apartment, and it must be set before the thread starts.
			uiThread.SetApartmentState(ApartmentState.STA);
		}

		private void Run()
		{
			uiHelper.InitUIThread();
			splashForm = new SplashWpfForm();

			// This lock can only be taken once Show is inside Monitor.Wait, which releases it, so
			// the pulse cannot arrive before Show is waiting.
			lock (showFormSync)
			{
				Monitor.PulseAll(showFormSync);
			}

			splashForm.ActivateView(true);
		}

		public void Show()
		{
			lock (showFormSync)
			{
				if (splashForm != null)
					throw new InvalidOperationException("This splash form is already visible.");

				uiThread.Start();
				Monitor.Wait(showFormSync);
			}
		}

		public void Close()
		{
			lock (showFormSync)
			{
				if (splashForm == null)
					throw new InvalidOperationException("This splash form was never showed.");

				splashForm.Invoke(new Action(splashForm.Close), 10000);
			}
		}

		public void SetActionText(string action)
		{
			lock (showFormSync)
			{
				if (splashForm == null)
					throw new InvalidOperationException("This splash form was never showed.");

				splashForm.Invoke(new Action(() => splashForm.SetActionText(action)), 10000);
			}
		}

		public IDisposable PossibleInteractionBlock(ISplashInterruptor interruptor = null)
		{
			lock (showFormSync)
			{
				if (splashForm == null)
					throw new InvalidOperationException("This splash form was never showed.");

				splashForm.Invoke(new Action(() => splashForm.Topmost = false), 10000);
				return new InteractionBlockHandle(this, interruptor);
			}
		}

		private void HideForm()
		{
			splashForm.Invoke(new Action(() => splashForm.Hide()), 10000);
		}

		private void ShowForm()
		{
			splashForm.Invoke(new Action(() => splashForm.Show()), 10000);
		}

		private void EndInteractionBlock()
		{
			lock (showFormSync)
			{
				if (splashForm == null)
					throw new InvalidOperationException("This splash form was never showed.");

				splashForm.Invoke(new Action(() => splashForm.Topmost = true), 10000);
			}
		}

		private class InteractionBlockHandle : IDisposable
		{
			private readonly SplashFormService service;
			private readonly ISplashInterruptor interruptor;

			public InteractionBlockHandle(SplashFormService service, ISplashInterruptor interruptor = null)
			{
				this.service = service;
				this.interruptor = interruptor;

				if (interruptor != null)
				{
					interruptor.BeginInterrupt += OnInterruptorBeginInterrupt;
					interruptor.EndInterrupt += OnInterruptorEndInterrupt;
				}
			}

			private void OnInterruptorEndInterrupt(object sender, EventArgs e)
			{
				service.ShowForm();
			}

			private void OnInterruptorBeginInterrupt(object sender, EventArgs e)
			{
				service.HideForm();
			}

			/// <summary>
			/// Topmost is restored first; with an interruptor, the handlers are removed and the
			/// form is shown again in case an interruption left it hidden.
			/// </summary>
			public void Dispose()
			{
				service.EndInteractionBlock();

				if (interruptor != null)
				{
					interruptor.BeginInterrupt -= OnInterruptorBeginInterrupt;
					interruptor.EndInterrupt -= OnInterruptorEndInterrupt;
					service.ShowForm();
				}
			}
		}
	}
}
