/*
 * Exported as one shared view that starts with no DataContext; the imported view model becomes its
 * DataContext, and its element number passes straight through to that view model's ele.
 */
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
	[Export, PartCreationPolicy(CreationPolicy.Shared)]
	public partial class InputAnalogB
	{
		public InputAnalogB()
		{
			InitializeComponent();
			DataContext = null;
		}

		[Import]
		private InputAnalogBViewModel ViewModel
		{
			get { return (DataContext as InputAnalogBViewModel); }
			set { DataContext = value; }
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
