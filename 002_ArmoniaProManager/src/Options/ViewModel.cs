using Caliburn.Micro;
using PowersoftSDK.UI.Options;
using PowersoftSDK.UI.ViewModels.Options;
using System;
using System.ComponentModel.Composition;

namespace ArmoniaProManager.Options
{
  [Export(typeof(IOptionsPane))]
  public class ViewModel : OptionsPane
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ViewModel"/> class.
    /// </summary>
    public ViewModel() : base (new Guid("6C1A1F90-E403-4DDA-AF3E-0886AD5A169B"))
    {
    }
  }
}
