/*
 * Rescans the COM ports into the main view model and selects the first one found; with no ports
 * the selection becomes null.
 */
using System.Linq;
using IXSALIA.Journal.RGBW200SW.Communication;
using IXSALIA.Journal.RGBW200SW.UI.Command;
using IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Main.Command
{
	public class UpdateAvailableComPortsCommand : BaseCommand
	{
		private readonly MainViewModel viewModel;

		public UpdateAvailableComPortsCommand(MainViewModel viewModel)
		{
			this.viewModel = viewModel;
		}

		public override void Execute(object parameter)
		{
			viewModel.AvailableComPorts = RGBW200ConnectionUtils.GetComPorts();
			viewModel.SelectedComPort = viewModel.AvailableComPorts.FirstOrDefault();
		}
	}
}
