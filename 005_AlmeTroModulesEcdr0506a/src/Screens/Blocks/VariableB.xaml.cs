/*
 * Exported as one shared view whose DataContext is the imported view model; its element number
 * passes straight through to that view model's ele.
 */
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
	[Export, PartCreationPolicy(CreationPolicy.Shared)]
	public partial class VariableB
	{
		[Import]
		private VariableBViewModel ViewModel
		{
			get { return (DataContext as VariableBViewModel); }
			set { DataContext = value; }
		}
		public VariableB()
		{
			InitializeComponent();
			DataContext = null;
		}
		// Element #
		public int ele
		{
			// Element #
			get { return ViewModel.ele; }
			set { ViewModel.ele = value; }
		}
	}
}
