/*
 * Lets the user edit a tag's scaling values on a clone, so the original tag changes only when
 * Apply or Ok copies the six scaling values back. The window binds to the clone. Text-change
 * handlers keep the polynomial fields and the raw/engineering fields mutually exclusive: once
 * either group has any text, the other group's grid is disabled. Help is requested by notifying
 * observers with a fixed help id.
 */
using MbusOpcServerInterface.Wpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace MbusOpcServerInterface
{
    /// <summary>
    /// Interaction logic for ScaleWindow.xaml
    /// </summary>
    public partial class ScaleWindow : ObservableWindow
    {
        /// <summary>
        /// The caller's tag, which receives values only through ApplyChangesToOriginalModel.
        /// </summary>
        private TagModel _originalTag;

        public TagModel ViewModel { get; set; }

        private bool applySuceeded = false;
        private string helpid = "hm_ui_tag_scale";

        public ScaleWindow(TagModel model)
        {
            _originalTag = model;
            // Because edits go to this copy, closing without Apply or Ok leaves the caller's tag
            // unchanged.
            ViewModel=model.Clone() as TagModel;
            InitializeComponent();
            // All XAML bindings then read and write the clone, not _originalTag.
            this.DataContext = ViewModel;
        }

        
        private void close_click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            ApplyChangesToOriginalModel();
            
        }

        private void PolynomScaling_TextChanged(object sender, TextChangedEventArgs e)
        {
            LowerGrid.IsEnabled = EnableEngineeringScaling();
        }

        private void EngineeringScaling_TextChanged(object sender, TextChangedEventArgs e)
        {
            HigherGrid.IsEnabled = EnablePolynomScaling();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            base.NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
          }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ApplyChangesToOriginalModel();
            // The copy always sets the flag, so Ok closes after copying. The flag is cleared first
            // so that a later call starts from false.
            if (applySuceeded)
            {
                applySuceeded = false;
                this.Close();
            }

        }

        private void ApplyChangesToOriginalModel()
        {
            _originalTag.PolynomOffset = ViewModel.PolynomOffset;
            _originalTag.PolynomRatio = ViewModel.PolynomRatio;
            _originalTag.RawFullScale = ViewModel.RawFullScale;
            _originalTag.RawZeroScale = ViewModel.RawZeroScale;
            _originalTag.EngFullScale = ViewModel.EngFullScale;
            _originalTag.EngZeroScale = ViewModel.EngZeroScale;
            applySuceeded = true;
        }
        /// <summary>
        /// If all of theses are empty then return true
        /// True = lower controles enabled = engineering scaling allowed to input
        /// </summary>
        /// <returns></returns>
        private bool EnableEngineeringScaling()
        {
            // Example: a PolynomRatio of "2" makes this return false, which disables LowerGrid.
            // Clearing both polynomial fields enables it again.
            if (ViewModel.PolynomOffset.Length > 0 ||
                 ViewModel.PolynomRatio.Length > 0 
                )
            {
                return false;
            }
            return true;
        }

        private bool EnablePolynomScaling()
        {
            // Any non-empty raw or engineering field returns false, which disables HigherGrid.
            if (ViewModel.RawFullScale.Length > 0 ||
                ViewModel.EngZeroScale.Length > 0 ||
                ViewModel.EngFullScale.Length > 0 ||
                 ViewModel.RawZeroScale.Length > 0)
            {
                return false;
            }
            return true;
        }
    }
}
