using System.Reflection;
using IXSALIA.Journal.RGBW200SW.UI.Command;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel.Info.Command
{
    public class ReadSoftwareVersionCommand : BaseCommand
    {
        private InfoViewModel viewModel;

        public ReadSoftwareVersionCommand(InfoViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            viewModel.SoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

    }
}
