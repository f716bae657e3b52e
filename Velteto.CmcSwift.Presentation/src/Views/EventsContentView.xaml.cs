/*
 * Refreshes an elapsed-time label about every 200 ms while the view is shown, blanking it when the
 * test set is disconnected or the loop stops; appearing and disappearing start and cancel the loop
 * through a shared cancellation source.
 */
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Presentation.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class EventsContentView
{
	EventsViewModel? viewModel;
	Label elapsedTimeLabel;
	CancellationTokenSource timerCancellation;

	public EventsContentView()
	{
		InitializeComponent();
		timerCancellation = new();
	}

	protected override void OnBindingContextChanged()
	{
		base.OnBindingContextChanged();

		// Only the first view model is kept; later binding context changes are ignored.
		if (viewModel is not null) return;

		viewModel = (EventsViewModel)this.BindingContext;
	}

	public void ViewAppearing()
	{
		// Cancels any loop left from an earlier appearance so only one loop writes the label.
		timerCancellation.Cancel();
		RunTimer();
	}

	public void ViewDisappearing()
	{
		timerCancellation.Cancel();
	}

	async void RunTimer()
	{
		// A cancelled source cannot be reset, so each run gets a new one.
		timerCancellation = new();
		var token = timerCancellation.Token;

		try
		{
			while (!token.IsCancellationRequested)
			{
				if (viewModel is not null)
				{
					if (viewModel.TestSetService.IsConnected)
					{
						elapsedTimeLabel.Text = RelativeCauseTimeConverter.Format
						(DateTime.Now - viewModel.Root.TestResult.Date!.Value);
					}
					else elapsedTimeLabel.Text = " ";
				}
				// Cancellation makes the delay throw, ending the loop; the finally block then
				// blanks the label.
				await Task.Delay(200, token);
			}
		}
		catch (OperationCanceledException)
		{ }
		finally
		{
			elapsedTimeLabel.Text = " ";
		}
	}
}
