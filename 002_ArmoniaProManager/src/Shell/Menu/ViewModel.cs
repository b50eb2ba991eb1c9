using System;
using System.ComponentModel.Composition;
using System.Windows;
using Armonia.UI.Menu;

namespace ArmoniaProManager.Shell.Menu
{
    [Export(typeof(IMenu))]
    public class ViewModel : Armonia.UI.ViewModels.Menu.Menu
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModel"/> class.
        /// </summary>
        public ViewModel() : base(new Guid("CD89EF7C-2CBB-49A8-8B21-E6AF65213614"))
        {

        }
    }
}
