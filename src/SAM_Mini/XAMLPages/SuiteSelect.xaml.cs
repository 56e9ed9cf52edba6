/*
 * Bottom sheet page whose constructor loads its layout through InitializeComponent.
 */
using System.Collections.Generic;
using The49.Maui.BottomSheet;

namespace SAM_Mini.XAMLPages;

public partial class SuiteSelect : BottomSheet
{
	public SuiteSelect(List<string> suites)
	{
		InitializeComponent();
	}
}
