using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// ViewModel to ValueDescFactoryEditDialog. 
    /// </summary>
    public class ValueDescFactoryEditDialogViewModel : DlgViewModel<ValueDescrFactory>
    {
        #region Properties and Fields

        public RelayCommand<string> CmdSelectFactory { get; }

        private string _Name;
        /// <summary>
        /// The name to the new factory descriptor.
        /// </summary>
        public string Name

        {
            get => _Name;
            set => SetExecuteProperty(ref _Name, value);
        }

        /// <summary>
        /// Allows the dialog to exit with cancel.
        /// <inheritdoc cref="DlgViewModel{T}.AllowCancel"/>
        /// </summary>
        public override bool AllowCancel => true;

        /// <summary>
        /// List all possible editable types.
        /// </summary>
        public IEnumerable<string> Factories => ValueFactoryHelper.Factories.Select(f => f.Descr);

        #endregion Properties and Fields

        /// <summary>
        /// Constructor of <see cref="ValueDescFactoryEditDialogViewModel"/>.
        /// </summary>
        /// <param name="name">The start name to the new descriptor.</param>
        public ValueDescFactoryEditDialogViewModel(string name)
        {
            _Name = name;
            // Every factory button is disabled while Name is empty; the command parameter plays no
            // part in the check.
            CmdSelectFactory = new RelayCommand<string>
                (execute: OnSelectFactory,
                canExecute: (e) => Name.Length > 0,
                iCanExecChangeSource: this);
        }

        /// <summary>
        /// The factory is found again by its Descr, and the first match wins. A null or unknown
        /// name leaves the dialog open.
        /// </summary>
        public void OnSelectFactory(string? factoryName)
        {
            if (factoryName is null)
                return;

            IValueFactory? factory = ValueFactoryHelper.Factories.FirstOrDefault(f => f.Descr == factoryName);
            if (factory == null)
                return;
            // Closes the dialog with the typed name and the chosen factory as the result.
            Ok(new ValueDescrFactory(Name, factory, false));
        }

        /// <summary>
        /// Shows a modal dialog to enter a value descriptor and a value editor factory. The user must select an item of
        /// <see cref="IValueFactory"/>. 
        /// </summary>
        /// <returns>The descriptor with the entered name and the editor factory</returns>
        public static ValueDescrFactory ShowDialog()
        {
            // Starts with an empty name, so no factory can be chosen until the user types one.
            return ShowDialog("");
        }

        /// <summary>
        /// Shows a modal dialog to enter a value descriptor and a value editor factory. The user must select an item of
        /// <see cref="IValueFactory"/>.         
        /// </summary>
        /// <param name="name">The prefilled name</param>
        /// <returns>The descriptor with the entered name and the editor factory</returns>
        public static ValueDescrFactory ShowDialog(string name)
        {
            ValueDescFactoryEditDialogViewModel vm = new(name);
            ValueDescFactoryEditDialog dlg = new(vm);
            // Blocks until the dialog closes, so Result can be read afterwards.
            dlg.ShowDialog();
            return vm.Result;
        }
    }
}
