/*
 * A Caliburn.Micro coroutine result that asks for exit confirmation with a Yes/No box that
 * defaults to No. Completed is raised from the box callback and is marked cancelled unless Yes was
 * chosen.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using PowersoftSDK.MVVM.Windows.Interfaces;

namespace ArmoniaProManager.Framework;

public class PromptClose : IResult
{
	public event EventHandler<ResultCompletionEventArgs> Completed;

	public void Execute(CoroutineExecutionContext context)
	{
		// Targets that are not IViewAware show no box and never raise Completed.
		if (context.Target is IViewAware)
		{
			IoC.Get<IWindowManagerEx>().ShowMessageBox(context.Target, "Do you really want to exit from the application?", "Exit from the application?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, delegate(PowersoftSDK.MVVM.Windows.MessageBoxes.IMessageBox box)
			{
				this.Completed?.Invoke(this, new ResultCompletionEventArgs
				{
					WasCancelled = box.GetResult() != MessageBoxResult.Yes
				});
			});
		}
	}
}
