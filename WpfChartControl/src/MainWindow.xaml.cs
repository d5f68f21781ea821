/*
 * Shows archive data read through DalvoVex.Wykres as time-series charts in a WPF window, either as
 * four separate charts (4-View) or as one shared chart with two Y axes and up to two series per
 * axis (1-View). GetData reads the archive once, fills the quantity combo boxes and sets their
 * first selections. Each SelectionChanged handler then pairs the chosen value list with the shared
 * dateTimeRange by index and binds the pairs to its chart. In 1-View the right-hand boxes only
 * offer quantities whose unit label matches their left-hand partner, and that list is rebuilt
 * whenever the left selection changes. ChangeViewOfCharts copies selections between the views,
 * bChangeScale_Click narrows every X axis, and SaveAxisToPng exports the visible view as PNG.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.DataVisualization.Charting;
using System.IO;
using System.Windows.Media.Animation;

namespace WpfChartControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Time stamps of the archive, matched by index with every quantity's value list. The field
        /// is null until GetData finds an archive, and every chart handler walks it to build its
        /// points.
        /// </summary>
        List<DateTime> dateTimeRange = null;
        /// <summary>
        /// Full list of the ten quantities, used as the source when the 1-View right-hand boxes are
        /// narrowed to one unit. While it is null, DisableItemsComboBoxByUnit does nothing.
        /// </summary>
        List<PhysicalQuantity> AllQuantity = null;
        /// <summary>
        /// Abbreviation-to-word pairs that ExtendAbbreviation applies to chart titles. Keys are
        /// matched case-sensitively, which is why both "Temp." and "temp." are listed.
        /// </summary>
        private Dictionary<string, string> dictionaryShortcuts = new Dictionary<string, string>();


        /// <summary>
        /// The order of calls matters. Named controls exist only after InitializeComponent, and the
        /// shortcuts must be loaded before GetData, because GetData sets SelectedIndex values whose
        /// handlers call ExtendAbbreviation right away.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            InitializeTextShortcuts();
            GetData(); 
        }

        private void InitializeTextShortcuts() 
        {
            // Example: "Temp. zasilania średnia" becomes "Temperatura zasilania średnia", and
            // "Różnica temp. średnia" becomes "Różnica temperatur średnia".
            this.dictionaryShortcuts.Add("Temp.", "Temperatura");
            this.dictionaryShortcuts.Add("temp.", "temperatur");
        }

        /// <summary>
        /// Builds the ten selectable quantities from the archive object. Each one is a description,
        /// its value list and an axis label of the form "Name [unit]". All six temperature entries
        /// share one label, so they count as one unit when the 1-View boxes are filtered.
        /// </summary>
        private void ComboBox_FillControls(DalvoVex.Wykres wykres)
        {
            try
            {
                // Any exception thrown while reading the archive members is shown in a message box
                // instead of propagating. The boxes and AllQuantity are then left unset.
                List<PhysicalQuantity> temporaryQuantityList = new List<PhysicalQuantity>() 
                {
                    new PhysicalQuantity("Temp. zasilania średnia", wykres.TemperaturaZasilaniaSrednia, "Temperatura [" + wykres.TemperaturaJednostka + "]"),
                    new PhysicalQuantity("Temp. zasilania chwilowa", wykres.TemperaturaZasilaniaChwilowa, "Temperatura [" + wykres.TemperaturaJednostka + "]"),
                    new PhysicalQuantity("Temp. powrotu średnia", wykres.TemperaturaPowrotuSrednia, "Temperatura [" + wykres.TemperaturaJednostka + "]" ),
                    new PhysicalQuantity("Temp. powrotu chwilowa", wykres.TemperaturaPowrotuChwilowa, "Temperatura [" + wykres.TemperaturaJednostka + "]" ),
                    new PhysicalQuantity("Różnica temp. średnia", wykres.TemperaturaRoznicaSrednia, "Temperatura [" + wykres.TemperaturaJednostka + "]" ),
                    new PhysicalQuantity("Różnica temp. chwilowa", wykres.TemperaturaRoznicaChwilowa, "Temperatura [" + wykres.TemperaturaJednostka + "]" ),
                    new PhysicalQuantity("Moc średnia", wykres.MocSrednia, "Moc [" + wykres.MocJednostka + "]" ), 
                    new PhysicalQuantity("Moc chwilowa", wykres.MocChwilowa, "Moc [" + wykres.MocJednostka + "]" ), 
                    new PhysicalQuantity("Przepływ średni", wykres.PrzeplywSredni, "Przepływ [" + wykres.PrzeplywJednostka + "]" ), 
                    new PhysicalQuantity("Przepływ chwilowy", wykres.PrzeplywChwilowy, "Przepływ [" + wykres.PrzeplywJednostka + "]" )        
                };
                // The four 4-View boxes and the two 1-View left-hand boxes all get this same list
                // instance. The 1-View right-hand boxes are not filled here; they get per-unit
                // lists from DisableItemsComboBoxByUnit.
                this.cbPhysicalQuantityAxisUL.DataContext = temporaryQuantityList;
                this.cbPhysicalQuantityAxisUR.DataContext = temporaryQuantityList;
                this.cbPhysicalQuantityAxisDL.DataContext = temporaryQuantityList;
                this.cbPhysicalQuantityAxisDR.DataContext = temporaryQuantityList;
                this.AllQuantity = temporaryQuantityList;

                this.cbPhysicalQuantityAxisUL1View.DataContext = temporaryQuantityList;
                this.cbPhysicalQuantityAxisDL1View.DataContext = temporaryQuantityList;
                
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads "Wykres.txt" and prepares the window. A null TypArchiwum is taken to mean there is
        /// no archive, and in that case the range and view controls are disabled and no box is
        /// filled.
        /// </summary>
        private void GetData() 
        {
            DalvoVex.Wykres wykres = new DalvoVex.Wykres();
            wykres.Odczyt("Wykres.txt");

            if (wykres.TypArchiwum == null)
            {
                this.TypArchiwum.Content = "Brak pliku archiwalnego";
                this.cbStartDateTime.IsEnabled = false;
                this.cbEndDateTime.IsEnabled = false;
                this.bChangeScale.IsEnabled = false;
                this.bMore.IsEnabled = false;
            }
            else 
            {
                // The boxes are filled and dateTimeRange is assigned before any SelectedIndex is
                // set. Each assignment below fires its SelectionChanged handler at once, and those
                // handlers index into both.
                this.ComboBox_FillControls(wykres);
                this.TypArchiwum.Content = "Archiwum: " + wykres.TypArchiwum;
                this.dateTimeRange = wykres.CzasDT;
                // The initial 4-View choice is indices 0 to 3: average and instantaneous supply
                // temperature, then average and instantaneous return temperature.
                this.cbPhysicalQuantityAxisUL.SelectedIndex = 0;
                this.cbPhysicalQuantityAxisUR.SelectedIndex = 1;
                this.cbPhysicalQuantityAxisDL.SelectedIndex = 2;
                this.cbPhysicalQuantityAxisDR.SelectedIndex = 3;

                //Widok wspólny
                this.cbPhysicalQuantityAxisUL1View.SelectedIndex = 0;
                this.cbPhysicalQuantityAxisUR1View.SelectedIndex = 1;
                this.cbPhysicalQuantityAxisDL1View.SelectedIndex = 2;
                this.cbPhysicalQuantityAxisDR1View.SelectedIndex = 3;

                // The selections above have just bound data to the four shared-chart series.
                // Clearing them here means the 1-View chart starts with no data on any series.
                this.CommonData1.DataContext = null;
                this.CommonData2.DataContext = null;
                this.CommonData3.DataContext = null;
                this.CommonData4.DataContext = null;

                this.lStartY1.Content = "‣";
                this.lStartY2.Content = "‣";

                // Enumerable.Max and Min throw on an empty list, so an archive with no time stamps
                // fails here. Both pickers are limited to the archive's span and start at its two
                // ends.
                DateTime maxDate = this.dateTimeRange.Max();
                DateTime minDate = this.dateTimeRange.Min();
                this.cbStartDateTime.Maximum = maxDate;
                this.cbStartDateTime.Minimum = minDate;
                this.cbStartDateTime.Value = minDate;
                this.cbEndDateTime.Maximum = maxDate;
                this.cbEndDateTime.Minimum = minDate;
                this.cbEndDateTime.Value = maxDate;
            }
        }

        /// <summary>
        /// Applies the two picked dates as the Minimum and Maximum of all five X axes, four in
        /// 4-View and one in 1-View. If either picker is empty, nothing changes and no message
        /// appears.
        /// </summary>
        private void bChangeScale_Click(object sender, RoutedEventArgs e)
        {
            DateTime? startDate = this.cbStartDateTime.Value;
            DateTime? endDate = this.cbEndDateTime.Value;

            if (!(startDate != null && endDate != null))
                return;
            int compareValue = DateTime.Compare((DateTime)startDate, (DateTime)endDate);

            // The start must be strictly earlier than the end: equal dates give a compare value of
            // 0 and are rejected with the warning, just like a reversed range.
            if (!(compareValue < 0))
            {
                MessageBox.Show("Nieprawidłowy zakres archiwum.", "Ważny komunikat", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else 
            {
                this.ChartDRAxisX.Minimum = startDate;
                this.ChartDRAxisX.Maximum = endDate;

                this.ChartDLAxisX.Minimum = startDate;
                this.ChartDLAxisX.Maximum = endDate;

                this.ChartURAxisX.Minimum = startDate;
                this.ChartURAxisX.Maximum = endDate;

                this.ChartULAxisX.Minimum = startDate;
                this.ChartULAxisX.Maximum = endDate;

                this.ChartCommonAxisX.Minimum = startDate;
                this.ChartCommonAxisX.Maximum = endDate;
            }
        }

        /// <summary>
        /// Opens the clicked button's context menu, anchored below the button, on a normal click
        /// rather than only on right-click. The sender must be a Button that has a ContextMenu.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = (sender as Button);
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Builds points for the upper-left 4-View chart. For each time stamp in dateTimeRange, the
        /// value at the same index is taken, e.g. three stamps t0..t2 and values [20.1, 20.5, 21.0]
        /// give (t0,20.1), (t1,20.5), (t2,21.0). The value list needs at least as many entries as
        /// there are time stamps, and extra values are ignored.
        /// </summary>
        private void cbPhysicalQuantityAxisUL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is read as the quantity's value list. Anything that is not a
            // List<double>, or an empty one, takes the else branch.
            List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisUL.SelectedValue as List<double>;
            if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
            {
                this.ChartULAxisX.Visibility = Visibility.Visible;
                List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                int idx = 0;
                foreach (DateTime d in this.dateTimeRange)
                {
                    pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                    idx++;
                }

                this.ChartUL.DataContext = pairDateTime_ChosenPhysQuantity;
                PhysicalQuantity pQuant = (PhysicalQuantity)this.cbPhysicalQuantityAxisUL.SelectedItem;
                // The quantity's description becomes the chart title with its abbreviations
                // expanded, and its unit label becomes the Y axis title.
                string chartTitle = ExtendAbbreviation(pQuant.Description);
                this.ChartUL.Title = chartTitle;
                this.ChartULAxisY.Title = pQuant.Unit;
            }
            else 
            {
                // With no data the chart is emptied, titled "Brak wielkości", and its X axis is
                // collapsed until a quantity with values is chosen.
                this.ChartUL.DataContext = null;
                this.ChartUL.Title = "Brak wielkości";
                this.ChartULAxisY.Title = null;
                this.ChartULAxisX.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same pairing and title logic as the upper-left handler, applied to the upper-right
        /// chart.
        /// </summary>
        private void cbPhysicalQuantityAxisUR_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisUR.SelectedValue as List<double>;
            if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
            {
                this.ChartURAxisX.Visibility = Visibility.Visible;
                List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                int idx = 0;
                foreach (DateTime d in this.dateTimeRange)
                {
                    pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                    idx++;
                }

                this.ChartUR.DataContext = pairDateTime_ChosenPhysQuantity;
                PhysicalQuantity pQuant = (PhysicalQuantity)this.cbPhysicalQuantityAxisUR.SelectedItem;
                string chartTitle = ExtendAbbreviation(pQuant.Description);
                this.ChartUR.Title = chartTitle;
                this.ChartURAxisY.Title = pQuant.Unit;
            }
            else
            {
                this.ChartUR.DataContext = null;
                this.ChartUR.Title = "Brak wielkości";
                this.ChartURAxisY.Title = null;
                this.ChartURAxisX.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same pairing and title logic as the upper-left handler, applied to the lower-left chart.
        /// </summary>
        private void cbPhysicalQuantityAxisDL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisDL.SelectedValue as List<double>;
            if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
            {
                this.ChartDLAxisX.Visibility = Visibility.Visible;
                List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                int idx = 0;
                foreach (DateTime d in this.dateTimeRange)
                {
                    pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                    idx++;
                }

                this.ChartDL.DataContext = pairDateTime_ChosenPhysQuantity;
                PhysicalQuantity pQuant = (PhysicalQuantity)this.cbPhysicalQuantityAxisDL.SelectedItem;
                string chartTitle = ExtendAbbreviation(pQuant.Description);
                this.ChartDL.Title = chartTitle;
                this.ChartDLAxisY.Title = pQuant.Unit;
            }
            else
            {
                this.ChartDL.DataContext = null;
                this.ChartDL.Title = "Brak wielkości";
                this.ChartDLAxisY.Title = null;
                this.ChartDLAxisX.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same pairing and title logic as the upper-left handler, applied to the lower-right
        /// chart.
        /// </summary>
        private void cbPhysicalQuantityAxisDR_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisDR.SelectedValue as List<double>;
            if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
            {
                this.ChartDRAxisX.Visibility = Visibility.Visible;
                List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                int idx = 0;
                foreach (DateTime d in this.dateTimeRange)
                {
                    pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                    idx++;
                }

                this.ChartDR.DataContext = pairDateTime_ChosenPhysQuantity;
                PhysicalQuantity pQuant = (PhysicalQuantity)this.cbPhysicalQuantityAxisDR.SelectedItem;
                string chartTitle = ExtendAbbreviation(pQuant.Description);
                this.ChartDR.Title = chartTitle;
                this.ChartDRAxisY.Title = pQuant.Unit;
            }
            else
            {
                this.ChartDR.DataContext = null;
                this.ChartDR.Title = "Brak wielkości";
                this.ChartDRAxisY.Title = null;
                this.ChartDRAxisX.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Exports whichever view is shown: the 4-View grid when the 1-View grid is hidden,
        /// otherwise the 1-View grid. The suggested file name comes from the archive label, e.g.
        /// "Archiwum: X" becomes "Archiwum_X_4View".
        /// </summary>
        private void SaveAxisToPng(object sender, RoutedEventArgs e)
        {
            System.Windows.UIElement item = null;
            string archiveFileName = string.Empty;
            if (this.gridPanel1View.Visibility == System.Windows.Visibility.Hidden)
            {
                item = this.gridPanel4View;
                archiveFileName = this.TypArchiwum.Content.ToString();
                archiveFileName = archiveFileName.Replace(": ", "_") + "_4View";

            }
            else 
            {
                item = this.gridPanel1View;
                archiveFileName = this.TypArchiwum.Content.ToString();
                archiveFileName = archiveFileName.Replace(": ", "_") + "_1View";
            }

            // At 96 DPI one pixel equals one device-independent unit, so the bitmap is the
            // element's RenderSize with fractions cut off. The image is captured before the dialog
            // opens, so it shows the view at the moment of the click.
            RenderTargetBitmap render = new RenderTargetBitmap((int)item.RenderSize.Width, (int)item.RenderSize.Height, 96, 96, PixelFormats.Pbgra32);
            render.Render(item);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();

            BitmapFrame frame = BitmapFrame.Create(render);
            pngImage.Frames.Add(frame);

            Microsoft.Win32.SaveFileDialog fileSaveFileDialog = new Microsoft.Win32.SaveFileDialog();
            fileSaveFileDialog.FileName = archiveFileName;
            fileSaveFileDialog.DefaultExt = ".png";
            fileSaveFileDialog.Filter = "PNG (*.png)|*.png";

            Nullable<bool> saveFile = fileSaveFileDialog.ShowDialog();
            // The file is written only when the dialog returns true. File.Create overwrites an
            // existing file at that path.
            if (saveFile == true)
            {
                string fileName = fileSaveFileDialog.FileName;
                using (var saveFileStream = File.Create(fileName))
                {
                    pngImage.Save(saveFileStream);
                }
            }
        }

        /// <summary>
        /// Zmiana widoku wykresu
        /// </summary>
        private void ChangeViewOfCharts(object sender, RoutedEventArgs e)
        {
            // Going from 4-View to 1-View copies the four selected quantities into the shared
            // chart. A right-hand box is cleared when its unit differs from the left one's. The
            // items are copied, not indices: the right-hand 1-View boxes hold per-unit lists.
            if(this.gridPanel1View.Visibility == System.Windows.Visibility.Hidden)
            {
                this.cbPhysicalQuantityAxisUL1View.SelectedItem = this.cbPhysicalQuantityAxisUL.SelectedItem;

                PhysicalQuantity selectedUnitY1 = (PhysicalQuantity)this.cbPhysicalQuantityAxisUL.SelectedItem; // jednostka wskazana w comboboxie
                PhysicalQuantity selectedUnitY2 = (PhysicalQuantity)this.cbPhysicalQuantityAxisUR.SelectedItem; // jednostka wskazana w comboboxie

                if (!selectedUnitY1.Unit.Equals(selectedUnitY2.Unit))
                {
                    // Deselecting fires the UR1View handler's -1 branch, which clears series 2 and
                    // its title.
                    this.cbPhysicalQuantityAxisUR1View.SelectedIndex = -1;
                }
                else this.cbPhysicalQuantityAxisUR1View.SelectedItem = this.cbPhysicalQuantityAxisUR.SelectedItem;


                // Setting DL1View first lets its handler rebuild DR1View's list before DR1View is
                // chosen below.
                this.cbPhysicalQuantityAxisDL1View.SelectedItem = this.cbPhysicalQuantityAxisDL.SelectedItem;

                selectedUnitY1 = (PhysicalQuantity)this.cbPhysicalQuantityAxisDL.SelectedItem; // jednostka wskazana w comboboxie
                selectedUnitY2 = (PhysicalQuantity)this.cbPhysicalQuantityAxisDR.SelectedItem; // jednostka wskazana w comboboxie

                if (!selectedUnitY1.Unit.Equals(selectedUnitY2.Unit))
                {
                    this.cbPhysicalQuantityAxisDR1View.SelectedIndex = -1;
                }
                else this.cbPhysicalQuantityAxisDR1View.SelectedItem = this.cbPhysicalQuantityAxisDR.SelectedItem;

                this.gridPanel4View.Visibility = Visibility.Hidden;
                this.gridPanel1View.Visibility = Visibility.Visible;

                this.bMoreChartsView.Header = "Przełącz na widok osobny: 4-View";

            }
            else
            {
                // Going back copies the 1-View quantities into the 4-View boxes. A right-hand box
                // with nothing selected is not copied, so its 4-View chart keeps its earlier quantity.
                this.cbPhysicalQuantityAxisUL.SelectedItem = this.cbPhysicalQuantityAxisUL1View.SelectedItem;
                if (this.cbPhysicalQuantityAxisUR1View.SelectedIndex != -1)
                    this.cbPhysicalQuantityAxisUR.SelectedItem = this.cbPhysicalQuantityAxisUR1View.SelectedItem;

                this.cbPhysicalQuantityAxisDL.SelectedItem = this.cbPhysicalQuantityAxisDL1View.SelectedItem;
                if (this.cbPhysicalQuantityAxisDR1View.SelectedIndex != -1)
                    this.cbPhysicalQuantityAxisDR.SelectedItem = this.cbPhysicalQuantityAxisDR1View.SelectedItem;

                this.gridPanel4View.Visibility = Visibility.Visible;
                this.gridPanel1View.Visibility = Visibility.Hidden;

                this.bMoreChartsView.Header = "Przełącz na widok wspólny: 1-View";

            }
        }

        /// <summary>
        /// Draws the left-axis series 1 in 1-View and sets the left Y axis title. It also narrows
        /// UR1View to quantities with the same unit label, so series 2 can only be drawn against a
        /// matching axis. A -1 selection, such as the temporary one in TurnOffAxisY1_Unchecked,
        /// does nothing.
        /// </summary>
        private void cbPhysicalQuantityAxisUL1View_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbPhysicalQuantityAxisUL1View.SelectedIndex == -1) { }
            else 
            {
                List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisUL1View.SelectedValue as List<double>;
                PhysicalQuantity selectedUnit = (PhysicalQuantity)this.cbPhysicalQuantityAxisUL1View.SelectedItem; // jednostka wskazana w comboboxie
                if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
                {
                    List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                    int idx = 0;
                    foreach (DateTime d in this.dateTimeRange)
                    {
                        pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                        idx++;
                    }

                    this.CommonData1.DataContext = pairDateTime_ChosenPhysQuantity;

                    this.DisableItemsComboBoxByUnit(selectedUnit, this.cbPhysicalQuantityAxisUR1View);
                    this.CommonData1.Title = selectedUnit.Description; //opis danych

                    this.ChartCommonAxisYLeft.Title = selectedUnit.Unit;

                    // Series 2 is emptied on every left-hand change. It only gets data again when
                    // the UR1View handler runs and finds a matching unit.
                    this.CommonData2.DataContext = null;

                    //Wyłączenie wskazania drugiego wykresu, ponieważ jednostki nie licują ze sobą.
                    PhysicalQuantity selectedUnit2 = (PhysicalQuantity)this.cbPhysicalQuantityAxisUR1View.SelectedItem;
                    // Example: if the left box changes to "Moc średnia" while UR1View still holds
                    // a temperature, the labels "Moc [...]" and "Temperatura [...]" differ, so
                    // UR1View is deselected.
                    if (selectedUnit2 != null)
                    {
                        if (selectedUnit.Unit != selectedUnit2.Unit)
                            this.cbPhysicalQuantityAxisUR1View.SelectedIndex = -1;
                    }
                }
                else 
                {
                    // With no data, the right-hand list is still narrowed to this quantity's unit
                    // and the series title is set to "Brak wielkości". The series data and the
                    // left axis title are not changed here.
                    this.DisableItemsComboBoxByUnit(selectedUnit, this.cbPhysicalQuantityAxisUR1View);
                    this.CommonData1.Title = "Brak wielkości";
                }
            }
        }

        /// <summary>
        /// Draws series 2 on the left axis only when its unit label equals UL1View's. Deselecting
        /// on a mismatch re-enters this handler through the -1 branch, which empties the series.
        /// Unit strings compare by value, so "Moc średnia" and "Moc chwilowa" match, while
        /// "Przepływ średni" does not match either.
        /// </summary>
        private void cbPhysicalQuantityAxisUR1View_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            if (this.cbPhysicalQuantityAxisUR1View.SelectedIndex == -1)
            {
                this.CommonData2.Title = "";
                this.CommonData2.DataContext = null;
            }
            else 
            {
                PhysicalQuantity selectedUnit = (PhysicalQuantity)this.cbPhysicalQuantityAxisUR1View.SelectedItem; // jednostka wskazana w comboboxie
                PhysicalQuantity selectedUnit2 = (PhysicalQuantity)this.cbPhysicalQuantityAxisUL1View.SelectedItem;
                if (selectedUnit.Unit != selectedUnit2.Unit)
                {
                    this.cbPhysicalQuantityAxisUR1View.SelectedIndex = -1;
                }
                else
                {
                    List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisUR1View.SelectedValue as List<double>;

                    if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
                    {
                        List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                        int idx = 0;
                        foreach (DateTime d in this.dateTimeRange)
                        {
                            pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                            idx++;
                        }

                        this.CommonData2.DataContext = pairDateTime_ChosenPhysQuantity;
                        this.CommonData2.Title = selectedUnit.Description; //opis danych
                    }
                    else
                    {
                        this.CommonData2.DataContext = null;
                        this.CommonData2.Title = "Brak wielkości";
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the UL1View handler for the right Y axis: it draws series 3, sets the right
        /// axis title, narrows DR1View to the same unit and clears series 4.
        /// </summary>
        private void cbPhysicalQuantityAxisDL1View_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbPhysicalQuantityAxisDL1View.SelectedIndex == -1) { }
            else 
            {

                List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisDL1View.SelectedValue as List<double>;
                PhysicalQuantity selectedUnit = (PhysicalQuantity)this.cbPhysicalQuantityAxisDL1View.SelectedItem; // jednostka wskazana w comboboxie

                if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
                {
                    List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                    int idx = 0;
                    foreach (DateTime d in this.dateTimeRange)
                    {
                        pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                        idx++;
                    }

                    this.CommonData3.DataContext = pairDateTime_ChosenPhysQuantity;


                    this.DisableItemsComboBoxByUnit(selectedUnit, this.cbPhysicalQuantityAxisDR1View);
                    this.CommonData3.Title = selectedUnit.Description; //opis danych

                    this.ChartCommonAxisYRight.Title = selectedUnit.Unit;

                    this.CommonData4.DataContext = null;

                    //Wyłączenie wskazania drugiego wykresu, ponieważ jednostki nie licują ze sobą.
                    PhysicalQuantity selectedUnit2 = (PhysicalQuantity)this.cbPhysicalQuantityAxisDR1View.SelectedItem;
                    if (selectedUnit2 != null)
                    {
                        if (selectedUnit.Unit != selectedUnit2.Unit)
                            this.cbPhysicalQuantityAxisDR1View.SelectedIndex = -1;
                    }
                }
                else 
                {
                    this.DisableItemsComboBoxByUnit(selectedUnit, this.cbPhysicalQuantityAxisDR1View);
                    this.CommonData3.Title = "Brak wielkości";
                }
            }
        }


        /// <summary>
        /// Mirror of the UR1View handler for series 4, checked against DL1View's unit.
        /// </summary>
        private void cbPhysicalQuantityAxisDR1View_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cbPhysicalQuantityAxisDR1View.SelectedIndex == -1)
            {
                this.CommonData4.Title = "";
                this.CommonData4.DataContext = null;
            }
            else 
            {
                PhysicalQuantity selectedUnit = (PhysicalQuantity)this.cbPhysicalQuantityAxisDR1View.SelectedItem; // jednostka wskazana w comboboxie
                PhysicalQuantity selectedUnit2 = (PhysicalQuantity)this.cbPhysicalQuantityAxisDL1View.SelectedItem;
                if (selectedUnit.Unit != selectedUnit2.Unit)
                {
                    this.cbPhysicalQuantityAxisDR1View.SelectedIndex = -1;
                }
                else
                {
                    List<double> chosenPhysQuantity = this.cbPhysicalQuantityAxisDR1View.SelectedValue as List<double>;

                    if (chosenPhysQuantity != null && chosenPhysQuantity.Count != 0)
                    {
                        List<KeyValuePair<DateTime, double>> pairDateTime_ChosenPhysQuantity = new List<KeyValuePair<DateTime, double>>();
                        int idx = 0;
                        foreach (DateTime d in this.dateTimeRange)
                        {
                            pairDateTime_ChosenPhysQuantity.Add(new KeyValuePair<DateTime, double>(d, chosenPhysQuantity[idx]));
                            idx++;
                        }

                        this.CommonData4.DataContext = pairDateTime_ChosenPhysQuantity;
                        this.CommonData4.Title = selectedUnit.Description; //opis danych
                    }
                    else
                    {
                        this.CommonData4.DataContext = null;
                        this.CommonData4.Title = "Brak wielkości";
                    }
                }
            }
        }

        /// <summary>
        /// Turns off the whole left axis group: both of its series and the axis title are cleared,
        /// and its boxes are disabled. The box selections are kept, so unchecking can restore them.
        /// </summary>
        private void TurnOffAxisY1_Checked(object sender, RoutedEventArgs e)
        {
            this.gbAxisY1.IsEnabled = false;
            this.CommonData1.DataContext = null;
            this.CommonData1.Title = "";
            this.ChartCommonAxisYLeft.Title = null;

            this.CommonData2.DataContext = null;
            this.CommonData2.Title = "";
        }

        /// <summary>
        /// Setting a ComboBox to the index it already has raises no SelectionChanged. Each box is
        /// therefore set to -1 and back to force its handler to redraw. UL1View must go first,
        /// because its handler rebuilds UR1View's list and clears series 2, and the UR1View toggle
        /// that follows draws series 2 again. If UR1View was already at -1, nothing is raised and
        /// series 2 stays empty.
        /// </summary>
        private void TurnOffAxisY1_Unchecked(object sender, RoutedEventArgs e)
        {
            this.gbAxisY1.IsEnabled = true;

            int selectedIndex = this.cbPhysicalQuantityAxisUL1View.SelectedIndex;
            this.cbPhysicalQuantityAxisUL1View.SelectedIndex = -1;
            this.cbPhysicalQuantityAxisUL1View.SelectedIndex = selectedIndex;

            selectedIndex = this.cbPhysicalQuantityAxisUR1View.SelectedIndex;
            this.cbPhysicalQuantityAxisUR1View.SelectedIndex = -1;
            this.cbPhysicalQuantityAxisUR1View.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Same as TurnOffAxisY1_Checked, for the right axis and series 3 and 4.
        /// </summary>
        private void TurnOfAxisY2_Checked(object sender, RoutedEventArgs e)
        {
            this.gbAxisY2.IsEnabled = false;
            this.CommonData3.DataContext = null;
            this.CommonData3.Title = "";
            this.ChartCommonAxisYRight.Title = null;

            this.CommonData4.DataContext = null;
            this.CommonData4.Title = "";
        }

        /// <summary>
        /// Same forced reselection as TurnOffAxisY1_Unchecked, with DL1View first so that DR1View's
        /// list is rebuilt before series 4 is redrawn.
        /// </summary>
        private void TurnOfAxisY2_Unchecked(object sender, RoutedEventArgs e)
        {
            this.gbAxisY2.IsEnabled = true;

            int selectedIndex = this.cbPhysicalQuantityAxisDL1View.SelectedIndex;
            this.cbPhysicalQuantityAxisDL1View.SelectedIndex = -1;
            this.cbPhysicalQuantityAxisDL1View.SelectedIndex = selectedIndex;

            selectedIndex = this.cbPhysicalQuantityAxisDR1View.SelectedIndex;
            this.cbPhysicalQuantityAxisDR1View.SelectedIndex = -1;
            this.cbPhysicalQuantityAxisDR1View.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Despite its name, this method replaces cbControl's DataContext with only those entries
        /// of AllQuantity whose unit label equals element's. Example: a "Moc [...]" element leaves
        /// the two power entries, while any temperature element leaves all six temperature entries.
        /// Before an archive is loaded, AllQuantity is null and the box is left as it is.
        /// </summary>
        private void DisableItemsComboBoxByUnit(PhysicalQuantity element, ComboBox cbControl)
        {
            if (this.AllQuantity == null)
                return;
            string selectedUnit = element.Unit; // Unit element'u
            List<PhysicalQuantity> allQuantityWithSelectedUnit = new List<PhysicalQuantity>();
            foreach (PhysicalQuantity item in this.AllQuantity)
            {
                if (item.Unit != selectedUnit)
                    continue;
                allQuantityWithSelectedUnit.Add(item);
            }
            cbControl.DataContext = allQuantityWithSelectedUnit;
        }

        /// <summary>
        /// Applies each dictionary pair in turn to the output of the previous Replace, so several
        /// abbreviations in one title are all expanded. The result is the text after the last
        /// Replace; the dictionary is filled with two entries in the constructor before any caller
        /// runs.
        /// </summary>
        private string ExtendAbbreviation(string text) 
        {
            string edittedText = string.Empty;

            foreach (KeyValuePair<string, string> kvp in this.dictionaryShortcuts)
            {
                edittedText = text.Replace(kvp.Key, kvp.Value);
                text = edittedText;
            }
            return edittedText;
        }
    }
}
