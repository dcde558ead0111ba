/*
 * A WPF dialog for adding or editing one line item of an invoice. It loads active goods into a
 * combo box, hides fields that do not apply to the invoice kind and pattern, and recomputes money
 * amounts in read-only text boxes whenever the inputs change. Callers set the public fields first
 * (KindInvoice, OlgooInvoice, IDDetail, detailForUpdate, IndexDetailForUpdate, fromExcel) and then
 * call OpenForm. ChangeValues writes the gross amount and then runs one Calc method chosen by
 * KindInvoice and OlgooInvoice; each Calc method reads and writes the text boxes, so those boxes
 * are the shared state and the order of writes decides the results. Saving builds an
 * InvoiceDetailViewModel from the boxes and either appends it to the InvoiceBody of the open
 * AddInvoice window or replaces an entry there.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System.Text.RegularExpressions;
using ObtaRex.UtilityPages;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddInvoiceDetail.xaml
    /// </summary>
    public partial class AddInvoiceDetail : Window
    {
        /// <summary>
        /// Zero means a new line is being added. Any other value makes OpenForm fill the inputs
        /// from detailForUpdate, and makes btnSave_Click replace an existing row and close the
        /// window instead of appending.
        /// </summary>
        public long IDDetail;
        /// <summary>
        /// Selects the outer branch of ChangeValues and drives the hiding rules. Kinds 1 and 2 have
        /// calculations; kind 3 and any other value only get the gross amount and the final
        /// flooring pass.
        /// </summary>
        public int KindInvoice;
        /// <summary>
        /// Chooses the calculation within a kind. For kind 1, values 1 to 8 each map to one Calc
        /// method; for kind 2, only 1 and 3 do; any other value skips the Calc step.
        /// </summary>
        public int OlgooInvoice;
        /// <summary>
        /// Position in the AddInvoice InvoiceBody collection that an edit overwrites. It is read
        /// only when IDDetail is non-zero.
        /// </summary>
        public int IndexDetailForUpdate;
        /// <summary>
        /// Source of the values restored by FillInputs and of the Radif kept on edit; it must be
        /// set whenever IDDetail is non-zero.
        /// </summary>
        public InvoiceDetailViewModel detailForUpdate;
        /// <summary>
        /// When true, FillKala does not replace the combo box items, and adding a line shows no
        /// success notification.
        /// </summary>
        public bool fromExcel;
        /// <summary>
        /// Backing list for dsKala; FillKala replaces it with a new collection rather than changing
        /// its contents.
        /// </summary>
        private ObservableCollection<KalaModel> itemscbxKala = new ObservableCollection<KalaModel>();
        /// <summary>
        /// Goods record for the current selection. ChangeValues does nothing while this is null, so
        /// amounts recompute only after cbxKalaSelectionChange has loaded a record.
        /// </summary>
        private KalaModel kala = new KalaModel();
        public AddInvoiceDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called after the public fields are set, because HideByOlgoo and FillInputs read
        /// them. The goods list is filled first so that FillInputs can select the stored IDKala
        /// from it.
        /// </summary>
        public void OpenForm()
        {
            FillKala();
            HideByOlgoo();
            if (IDDetail != 0)
            {
                FillInputs();
            }
            cbxKalaSelect.Focus();
        }
        /// <summary>
        /// Copies the stored inputs of detailForUpdate into their boxes and selects its goods code,
        /// then calls ChangeValues so the derived boxes (gross, net, taxes, totals) are recomputed
        /// from the restored inputs rather than copied.
        /// </summary>
        private void FillInputs()
        {

            cbxKalaSelect.SelectedValue = detailForUpdate.IDKala;
            txtTedad.Text = detailForUpdate.Tedad.ToString();
            txtMablagh.Text = detailForUpdate.Mablagh.ToString();
            txtMabTakhfif.Text = detailForUpdate?.MabTakhfif.ToString();
            txtVaznKhales.Text = detailForUpdate?.VaznKhales.ToString();
            txtNoeArz.Text = detailForUpdate?.NoeArz;
            txtNerkhArzBaRial.Text = detailForUpdate?.NerkhArzBaRial.ToString();
            txtArzeshArzi.Text = detailForUpdate?.ArzeshArzi.ToString();
            txtHagholAmalId.Text = detailForUpdate?.HagholAmalId;
            txtOjratSakht.Text = detailForUpdate?.OjratSakht.ToString();
            txtSoodForooshande.Text = detailForUpdate?.SoodForooshande.ToString();
            txtHagholAmal.Text = detailForUpdate?.HagholAmal.ToString();
            txtAyarTala.Text = detailForUpdate?.AyarTala.ToString();
            txtDiffBuySellArz.Text = detailForUpdate?.DiffBuySellArz.ToString();
            txtMakhazMaliatArz.Text = detailForUpdate?.MakhazMaliatArz.ToString();
            txtMizanArzArzi.Text = detailForUpdate?.MizanArz.ToString();
            txtNerkhMaliatSoodOjrat.Text = detailForUpdate?.NerkhMaliatSoodOjrat.ToString();
            

            ChangeValues();

        }
        /// <summary>
        /// Resets the form after a new line is added so the next one can be entered. ChangeValues
        /// runs while kala still holds the previous record, so the derived boxes are recomputed
        /// from inputs that ZeroIfEmpty turns into zero; only then are the selection and kala
        /// cleared, which keeps later key presses from recalculating until another goods item is
        /// chosen.
        /// </summary>
        private void ClearInputs()
        {
            cbxKalaSelect.SelectedIndex = 0;
            txtTedad.Text = "";
            txtMablagh.Text = "";
            txtMabTakhfif.Text = "";
            txtVaznKhales.Text = "";
            txtNoeArz.Text = "";
            txtNerkhArzBaRial.Text = "";
            txtArzeshArzi.Text = "";
            txtHagholAmalId.Text = "";
            txtOjratSakht.Text = "";
            txtSoodForooshande.Text = "";
            txtHagholAmal.Text = "";
            txtAyarTala.Text = "";
            txtDiffBuySellArz.Text = "";
            txtMakhazMaliatArz.Text = "";
            txtMizanArzArzi.Text = "";
            txtNerkhMaliatSoodOjrat.Text = "";
            ChangeValues();
            cbxKalaSelect.SelectedValue = null;
            kala = null;

        }
        /// <summary>
        /// Only collapses controls and never makes any visible again, so it relies on a freshly
        /// created window. The rules overlap: for kind 1 pattern 2 the currency type, rate,
        /// buy/sell and tax-base fields stay while weight, currency value and the gold fields go;
        /// for kind 1 pattern 7 weight, currency value, type and rate stay while discount, gold and
        /// buy/sell fields go.
        /// </summary>
        private void HideByOlgoo()
        {
            //هاب فروش و حواله
            if ((KindInvoice == 1 && OlgooInvoice != 7) || KindInvoice == 2)
            {
                lblVaznKhales.Visibility = Visibility.Collapsed;
                txtVaznKhales.Visibility = Visibility.Collapsed;
                lblArzeshArzi.Visibility = Visibility.Collapsed;
                txtArzeshArzi.Visibility = Visibility.Collapsed;
            }

            // Pattern 5 hides currency type and rate here; the later block hides them again for
            // every kind 1 pattern other than 2 and 7.
            if (KindInvoice == 1 && OlgooInvoice == 5)
            {
                lblNoeArz.Visibility = Visibility.Collapsed;
                txtNoeArz.Visibility = Visibility.Collapsed;
                lblNerkhArzBaRial.Visibility = Visibility.Collapsed;
                txtNerkhArzBaRial.Visibility = Visibility.Collapsed;
            }

            //هاب فروش طلا و جواهر
            if ((KindInvoice == 1 && OlgooInvoice != 3) || (KindInvoice == 2 && OlgooInvoice != 3))
            {
                // OjratSakht, SoodForooshande, AyarTala, HagholAmal and NerkhMaliatSoodOjrat stay
                // visible only when OlgooInvoice is 3 for kinds 1 and 2; kind 3 keeps them,
                // because both sides of the condition require kind 1 or 2.
                lblOjratSakht.Visibility = Visibility.Collapsed;
                txtOjratSakht.Visibility = Visibility.Collapsed;
                lblSoodForooshande.Visibility = Visibility.Collapsed;
                txtSoodForooshande.Visibility = Visibility.Collapsed;
                lblAyarTala.Visibility = Visibility.Collapsed;
                txtAyarTala.Visibility = Visibility.Collapsed;
                lblHagholAmal.Visibility = Visibility.Collapsed;
                txtHagholAmal.Visibility = Visibility.Collapsed;
                lblNerkhMaliatSoodOjrat.Visibility = Visibility.Collapsed;
                txtNerkhMaliatSoodOjrat.Visibility = Visibility.Collapsed;
            }

            if (KindInvoice == 1 && OlgooInvoice == 7)
            {
                // Kind 1 pattern 7 has no discount input, which matches CalcSaderat building its
                // total from ArzeshRiali rather than from the discounted amount.
                lblMabTakhfif.Visibility = Visibility.Collapsed;
                txtMabTakhfif.Visibility = Visibility.Collapsed;
            }
            //هاب حق هواپیما و اشخاص
            if (KindInvoice == 1 && OlgooInvoice == 6)
            {
                // Kind 1 pattern 6 also drops the discount input; CalcHavapeyma totals from the
                // unit price and never uses the discount.
                lblMabTakhfif.Visibility = Visibility.Collapsed;
                txtMabTakhfif.Visibility = Visibility.Collapsed;
            }

            //هاب فروش 
            if ((KindInvoice == 1 && OlgooInvoice != 7 && OlgooInvoice != 2) || KindInvoice == 2)
            {
                // NoeArz and NerkhArzBaRial remain visible only for kind 1 patterns 2 and 7, and
                // for kind 3, which no condition here matches.
                lblNoeArz.Visibility = Visibility.Collapsed;
                txtNoeArz.Visibility = Visibility.Collapsed;
                lblNerkhArzBaRial.Visibility = Visibility.Collapsed;
                txtNerkhArzBaRial.Visibility = Visibility.Collapsed;
            }
            //هاب فروش ارزی و حوالجات ارزی
            if (KindInvoice == 2 || (KindInvoice == 1 && OlgooInvoice != 2))
            {
                // DiffBuySellArz, MakhazMaliatArz and MizanArzArzi are the inputs of
                // CalcForushArzi, so they show only for kind 1 pattern 2 and for kind 3.
                lblDiffBuySellArz.Visibility = Visibility.Collapsed;
                txtDiffBuySellArz.Visibility = Visibility.Collapsed;
                lblMakhazMaliatArz.Visibility = Visibility.Collapsed;
                txtMakhazMaliatArz.Visibility = Visibility.Collapsed;
                lblMizanArzArzi.Visibility = Visibility.Collapsed;
                txtMizanArzArzi.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Recomputes every derived box in three steps: gross = floor(Tedad × Mablagh), then the
        /// Calc method for the current kind and pattern, then a pass that floors and regroups the
        /// money boxes. For example, Tedad 2.5 and Mablagh 1003 give 2507.5, shown as "2,507".
        /// double.Parse accepts the group separators that the format inserts, so later steps can
        /// read formatted boxes back.
        /// </summary>
        public void ChangeValues()
        {
            try
            {
                if (kala != null)
                {
                    // The value is floored before formatting, so the "#,##0.##;-#,##0" pattern
                    // shows thousands grouping and never any decimals here; negatives get a
                    // leading minus.
                    txtMabGhablTakhfif.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtTedad.Text)) * double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text))).ToString("#,##0.##;-#,##0");
                    // CalcForushArzi later overwrites this gross value with a currency-based one,
                    // so the Tedad × Mablagh result only survives for the other patterns.
                    switch (KindInvoice)
                    {
                        case 1:
                            switch (OlgooInvoice)
                            {
                                case 1:
                                    CalcForush();
                                    break;
                                case 2:
                                    CalcForushArzi();
                                    break;
                                case 3:
                                    CalcTala();
                                    break;
                                case 4:
                                    CalcPeymankari();
                                    break;
                                case 5:
                                    CalcKhadamati();
                                    break;
                                case 6:
                                    CalcHavapeyma();
                                    break;
                                case 7:
                                    CalcSaderat();
                                    break;
                                case 8:
                                    CalcBarname();
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case 2:
                            switch (OlgooInvoice)
                            {
                                case 1:
                                    CalcForush();
                                    break;
                                case 3:
                                    CalcTala();
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case 3:
                            break;
                        default:
                            break;
                    }
                    // Calc methods write unrounded tax amounts; this pass floors them. For
                    // example, 2507 × 9 / 100 = 225.63 becomes "225", and a total of 2732.63
                    // becomes "2,732". The discount box is floored but written without grouping,
                    // and an empty NerkhMaliatSoodOjrat becomes "0".
                    txtMabGhablTakhfif.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))).ToString("#,##0.##;-#,##0");
                    txtMabTakhfif.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text))).ToString();
                    txtMabMaliat.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text))).ToString("#,##0.##;-#,##0");
                    txtMabSaierMaliat.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text))).ToString("#,##0.##;-#,##0");
                    txtMabSaierVojooh.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString("#,##0.##;-#,##0");
                    txtSumMablagh.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtSumMablagh.Text))).ToString("#,##0.##;-#,##0");
                    txtNerkhMaliatSoodOjrat.Text = Utilities.ZeroIfEmpty(txtNerkhMaliatSoodOjrat.Text);
                }

            }
            catch (Exception e)
            {
                // Any parse exception inside the block, including those from the Calc methods,
                // ends up here; boxes written before the failure keep their new text.
                winMessageDialog win = new winMessageDialog(false, "خطا", $"خطای اطلاعات ورودی{Environment.NewLine}{e.Message}", "error");
                win.ShowDialog();
            }

        }
        /// <summary>
        /// Net = floor(gross) − floor(discount); each of the three taxes is its rate percent of
        /// floor(net); total = net + all three taxes. For example, gross 2507, discount 7 and
        /// NerkhMaliat 9 with other rates 0 give net 2500, tax 225 and total 2725.
        /// </summary>
        private void CalcForush()
        {
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            // Resetting the discount to "0" takes effect on the next ChangeValues call; the rest
            // of this run still uses the net already written above.
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            txtMabMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();

            // A rate below 1 floors to 0, so the division is skipped and MizanArz becomes "0".
            // Otherwise, Mablagh 500000 with a rate of 250000 gives MizanArz 2.
            if (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))) != 0)
            {
                txtMizanArz.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) / Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)))).ToString();
            }
            else
            {
                txtMizanArz.Text = "0";
            }
            // The total reads the boxes just written, so it depends on the tax lines running
            // first.
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString();
        }
        /// <summary>
        /// Currency-sale pattern. MizanArz is copied from MizanArzArzi; net = floor(DiffBuySellArz
        /// × MizanArz) − floor(discount); the main tax is MakhazMaliatArz × floor(NerkhMaliat) /
        /// 100; gross is rewritten as floor(MizanArz × NerkhArzBaRial); total = gross + all taxes.
        /// With 100 units, DiffBuySellArz 3000, rate 500000, base 300000 and tax rate 9, net is
        /// 300,000, tax is 27,000 and the total is 50,027,000.
        /// </summary>
        private void CalcForushArzi()
        {
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            // This copy must precede the net and gross lines, which both read txtMizanArz.
            txtMizanArz.Text = txtMizanArzArzi.Text;
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtDiffBuySellArz.Text)) * double.Parse(Utilities.ZeroIfEmpty(txtMizanArz.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            txtMabMaliat.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMakhazMaliatArz.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text))) / 100).ToString();
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            // Gross is computed after the other taxes, so they are based on the net currency
            // margin rather than on this gross value.
            txtMabGhablTakhfif.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMizanArz.Text)) * double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))).ToString("#,##0.##;-#,##0");
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString();
        }
        /// <summary>
        /// Gold pattern. The three wage parts are floored in their boxes and summed into SumOjrat;
        /// the other taxes are rates of SumOjrat; the main tax is floor(SumOjrat ×
        /// NerkhMaliatSoodOjrat / 100 + NerkhMaliat × gross / 100); net = gross + SumOjrat −
        /// discount. With gross 10,000,000, OjratSakht 1,000,000, SoodForooshande 500,000,
        /// NerkhMaliatSoodOjrat 9 and NerkhMaliat 0, the total is 11,635,000.
        /// </summary>
        private void CalcTala()
        {
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            txtHagholAmal.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtHagholAmal.Text))).ToString();
            txtSoodForooshande.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtSoodForooshande.Text))).ToString();
            // SumOjrat is written with grouping and read back by the tax lines below, so it must
            // be set before them.
            txtSumOjrat.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtOjratSakht.Text))) + Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtSoodForooshande.Text))) + Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtHagholAmal.Text)))).ToString("#,##0.##;-#,##0");
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtSumOjrat.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtSumOjrat.Text)))) / 100).ToString();
            // The floor covers both terms together, so the wage tax and the gross tax are added
            // before rounding down.
            txtMabMaliat.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtSumOjrat.Text)) * double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliatSoodOjrat.Text)) / 100 + double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)) * double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text)) / 100).ToString();
            txtOjratSakht.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtOjratSakht.Text))).ToString();
            if (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))) != 0)
            {
                txtMizanArz.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) / Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)))).ToString();
            }
            else
            {
                txtMizanArz.Text = "0";
            }
            // Net adds the wage sum to the gross, so the discount here reduces both the metal
            // value and the wages.
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))) + Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtSumOjrat.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString();
        }
        /// <summary>
        /// Follows the same steps and formulas as CalcForush: net from gross minus discount, three
        /// taxes on the floored net, MizanArz from Mablagh and the rate, then the total.
        /// </summary>
        private void CalcPeymankari()
        {
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            txtMabMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            if (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))) != 0)
            {
                txtMizanArz.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) / Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)))).ToString();
            }
            else
            {
                txtMizanArz.Text = "0";
            }
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString();
        }
        /// <summary>
        /// Same formulas as CalcForush; the total is net plus the main tax and the two other taxes.
        /// </summary>
        private void CalcKhadamati()
        {
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            txtMabMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            if (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))) != 0)
            {
                txtMizanArz.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) / Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)))).ToString();
            }
            else
            {
                txtMizanArz.Text = "0";
            }
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString();
        }
        /// <summary>
        /// The main tax is its rate of floor(Mablagh), the unit price, and the total is Mablagh +
        /// main tax, so quantity, discount and the two other taxes do not affect the total even
        /// though they are still computed and saved. For example, Mablagh 1,000,000 and NerkhMaliat
        /// 9 give tax 90,000 and a total of 1,090,000.
        /// </summary>
        private void CalcHavapeyma()
        {
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            txtMabMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)) * (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text))))) / 100).ToString();
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            if (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))) != 0)
            {
                txtMizanArz.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) / Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)))).ToString();
            }
            else
            {
                txtMizanArz.Text = "0";
            }
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text))).ToString();
        }
        /// <summary>
        /// Export pattern. ArzeshRiali = floor(Tedad × Mablagh), and all three taxes and the total
        /// are based on ArzeshRiali rather than on net; net is still computed for saving. This is
        /// the only method that writes txtArzeshRiali, so other patterns save whatever that box
        /// already holds.
        /// </summary>
        private void CalcSaderat()
        {
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            if (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))) != 0)
            {
                txtMizanArz.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) / Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)))).ToString();
            }
            else
            {
                txtMizanArz.Text = "0";
            }
            // Formatting happens before flooring here: Tedad 3 and Mablagh 1500.5 give "4,501.5",
            // and the next line reads that back and stores "4,501".
            txtArzeshRiali.Text = (double.Parse(Utilities.ZeroIfEmpty(txtTedad.Text)) * double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text))).ToString("#,##0.##;-#,##0");
            txtArzeshRiali.Text = Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtArzeshRiali.Text))).ToString("#,##0.##;-#,##0");
            txtMabMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtArzeshRiali.Text)))) / 100).ToString();
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtArzeshRiali.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtArzeshRiali.Text)))) / 100).ToString();
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtArzeshRiali.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString();

        }
        /// <summary>
        /// Same formulas as CalcForush, applied to this pattern's gross amount.
        /// </summary>
        private void CalcBarname()
        {
            txtMabBaadTakhfif.Text = (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text))) - Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)))).ToString("#,##0.##;-#,##0");
            if (double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) < 0)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", $"مبلغ بعد از تخفیف نباید کمتر از صفر باشد", "warning");
                win.ShowDialog();
                txtMabTakhfif.Text = "0";
            }
            txtMabMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierMaliat.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            txtMabSaierVojooh.Text = ((double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)) * Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)))) / 100).ToString();
            if (Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text))) != 0)
            {
                txtMizanArz.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)) / Math.Floor(double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)))).ToString();
            }
            else
            {
                txtMizanArz.Text = "0";
            }
            txtSumMablagh.Text = (double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)) + double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text))).ToString();
        }
        /// <summary>
        /// Recalculates when the box loses focus, so leaving a field always refreshes the totals.
        /// </summary>
        private void txtTedad_LostFocus(object sender, RoutedEventArgs e)
        {
            ChangeValues();

        }
        /// <summary>
        /// Opens a unit of work that the using block disposes. The display path shows KalaName and
        /// the value path is Code, so SelectedValue is the goods code that cbxKalaSelectionChange
        /// and btnSave_Click parse as a long. When fromExcel is true, the item source is left as it
        /// is.
        /// </summary>
        private void FillKala()
        {
            using (UnitOfWork db = new UnitOfWork(AppSetting.DbName))
            {
                cbxKalaSelect.DisplayMemberPath = "KalaName";
                cbxKalaSelect.SelectedValuePath = "Code";
                if (!fromExcel)
                {
                    var item = db.KalaRepository.GetAllActive();
                    itemscbxKala = new ObservableCollection<KalaModel>(item);
                    dsKala.ItemsSource = itemscbxKala;
                }

            }
        }
        /// <summary>
        /// DragMove only works while the left button is pressed, hence the button check before
        /// moving the window.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Recalculates first so the saved amounts match the current inputs, then validates. It
        /// reloads the goods record by the selected code instead of using the kala field, builds a
        /// view model from every box (Naghd and SumMaliatAzPardakht are fixed at zero), and stores
        /// it in the open AddInvoice window.
        /// </summary>
        public void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ChangeValues();
            if (CheckInputData())
            {
                try
                {
                    // This local shadows the kala field, so saving does not change the record that
                    // ChangeValues checks.
                    KalaModel kala = new KalaModel();

                    using (UnitOfWork db = new UnitOfWork(AppSetting.DbName))
                    {
                        kala = db.KalaRepository.GetByCode(long.Parse(cbxKalaSelect.SelectedValue.ToString()));
                    }

                    InvoiceDetailViewModel details = new InvoiceDetailViewModel
                    {
                        IDKala = kala.Code,
                        KalaName = kala.KalaName,
                        KalaIdTax = kala.TaxId,
                        Vahed = lblVahed.Text,
                        VahedId = kala.Vahed,
                        Tedad = double.Parse(Utilities.ZeroIfEmpty(txtTedad.Text)),
                        VaznKhales = double.Parse(Utilities.ZeroIfEmpty(txtVaznKhales.Text)),
                        Mablagh = double.Parse(Utilities.ZeroIfEmpty(txtMablagh.Text)),
                        MizanArz = double.Parse(Utilities.ZeroIfEmpty(txtMizanArz.Text)),
                        NoeArz = txtNoeArz.Text,
                        NerkhArzBaRial = double.Parse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text)),
                        ArzeshRiali = double.Parse(Utilities.ZeroIfEmpty(txtArzeshRiali.Text)),
                        ArzeshArzi = double.Parse(Utilities.ZeroIfEmpty(txtArzeshArzi.Text)),
                        MabGhablTakhfif = double.Parse(Utilities.ZeroIfEmpty(txtMabGhablTakhfif.Text)),
                        MabTakhfif = double.Parse(Utilities.ZeroIfEmpty(txtMabTakhfif.Text)),
                        MabBaadTakhfif = double.Parse(Utilities.ZeroIfEmpty(txtMabBaadTakhfif.Text)),
                        MabMaliat = double.Parse(Utilities.ZeroIfEmpty(txtMabMaliat.Text)),
                        NerkhMaliat = double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliat.Text)),
                        MozooSaierMaliat = txtMozooSaierMaliat.Text,
                        NerkhSaierMaliat = double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)),
                        MabSaierMaliat = double.Parse(Utilities.ZeroIfEmpty(txtMabSaierMaliat.Text)),
                        MozooSaierVojooh = txtMozoSaierVojooh.Text,
                        NerkhSaierVojooh = double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)),
                        MabSaierVojooh = double.Parse(Utilities.ZeroIfEmpty(txtMabSaierVojooh.Text)),
                        OjratSakht = double.Parse(Utilities.ZeroIfEmpty(txtOjratSakht.Text)),
                        SoodForooshande = double.Parse(Utilities.ZeroIfEmpty(txtSoodForooshande.Text)),
                        HagholAmal = double.Parse(Utilities.ZeroIfEmpty(txtHagholAmal.Text)),
                        AyarTala = double.Parse(Utilities.ZeroIfEmpty(txtAyarTala.Text)),
                        SumOjrat = double.Parse(Utilities.ZeroIfEmpty(txtSumOjrat.Text)),
                        Naghd = 0,
                        SumMaliatAzPardakht = 0,
                        HagholAmalId = txtHagholAmalId.Text,
                        DiffBuySellArz = double.Parse(Utilities.ZeroIfEmpty(txtDiffBuySellArz.Text)),
                        MakhazMaliatArz = double.Parse(Utilities.ZeroIfEmpty(txtMakhazMaliatArz.Text)),
                        NerkhMaliatSoodOjrat = double.Parse(Utilities.ZeroIfEmpty(txtNerkhMaliatSoodOjrat.Text)),
                        SumMablagh = double.Parse(Utilities.ZeroIfEmpty(txtSumMablagh.Text))
                    };
                    // Takes the first open AddInvoice window; the new or edited row goes straight
                    // into its InvoiceBody collection, with no copy kept here.
                    ObservableCollection<InvoiceDetailViewModel> details_ = Application.Current.Windows.OfType<AddInvoice>().FirstOrDefault()?.InvoiceBody;
                    //add invoice detail
                    if (IDDetail == 0)
                    {
                        // Appending and then clearing keeps the window open for the next line; the
                        // success notification is owned by the main window and is skipped for
                        // Excel imports.
                        details_.Add(details);
                        ClearInputs();
                        if (!fromExcel)
                        {
                            winNotification win = new winNotification("کالا/خدمت جدید با موفقیت در صورت حساب افزوده شد", "success")
                            {
                                ShowInTaskbar = false,
                                Owner = Application.Current.MainWindow
                            };
                            win.Show();
                        }

                    }
                    //edit  invoice detail
                    else
                    {
                        // An edit keeps the original Radif and replaces the item at
                        // IndexDetailForUpdate, which an ObservableCollection reports as a
                        // replace; the window then closes.
                        details.Radif = detailForUpdate.Radif;
                        details_[IndexDetailForUpdate] = details;
                        this.Close();


                    }
                }
                catch (Exception ex)
                {
                    // A failure while loading the goods record or parsing a box shows this dialog,
                    // and the window stays open with its inputs intact.
                    winMessageDialog win = new winMessageDialog(false, "خطا", $"خطای ثبت اطلاعات{Environment.NewLine}{ex.Message}", "error");
                    win.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Checks the rules in order and stops at the first failure, showing an info dialog and
        /// moving keyboard focus to the offending box. The zero checks compare raw text, so entries
        /// such as "0.0" or "00" pass them.
        /// </summary>
        private bool CheckInputData()
        {
            if (cbxKalaSelect.SelectedValue == null)
            {
                winMessageDialog win = new winMessageDialog(false, "اطلاعیه", "لطفا کالا را انتخاب نمایید", "info");
                win.ShowDialog();
                Keyboard.Focus(cbxKalaSelect);
                return false;
            }
            if (txtTedad.Text == "0" || txtTedad.Text == "")
            {
                winMessageDialog win = new winMessageDialog(false, "اطلاعیه", "لطفا تعداد را وارد نمایید", "info");
                win.ShowDialog();
                Keyboard.Focus(txtTedad);
                return false;

            }
            // Unit price is required only for kind 1, except pattern 7; kind 2, kind 3 and kind 1
            // pattern 7 may save without it.
            if (txtMablagh.Text == "0" || txtMablagh.Text == "")
            {
                if (KindInvoice == 1 && OlgooInvoice != 7)
                {
                    winMessageDialog win = new winMessageDialog(false, "اطلاعیه", "لطفا مبلغ واحد را وارد نمایید", "info");
                    win.ShowDialog();
                    Keyboard.Focus(txtMablagh);
                    return false;
                }
            }
            if (txtDiffBuySellArz.Text == "0" || txtDiffBuySellArz.Text == "")
            {
                if (KindInvoice == 1 && OlgooInvoice == 2)
                {
                    winMessageDialog win = new winMessageDialog(false, "اطلاعیه", "لطفا نرخ خرید ارز را وارد نمایید", "info");
                    win.ShowDialog();
                    Keyboard.Focus(txtDiffBuySellArz);
                    return false;
                }
            }
            // For kind 1 pattern 2, the buy rate must parse and lie strictly between 0 and
            // NerkhArzBaRial. With a rate of 500000, a buy rate of 3000 passes, while 500000 or 0
            // fails. The parse runs for every kind, but only pattern 2 blocks saving.
            if (!decimal.TryParse(Utilities.ZeroIfEmpty(txtDiffBuySellArz.Text), out decimal buyRate) || !decimal.TryParse(Utilities.ZeroIfEmpty(txtNerkhArzBaRial.Text), out decimal arzRate) || buyRate <= 0 || buyRate >= arzRate)
            {
                if (KindInvoice == 1 && OlgooInvoice == 2)
                {
                    winMessageDialog win = new winMessageDialog(false, "اطلاعیه", "لطفا نرخ خرید ارز را در محدوده بزرگتر از صفر و کوچکتر از نرخ برابری ارز با ریال/ نرخ فروش ارز وارد نمایید", "info");
                    win.ShowDialog();
                    Keyboard.Focus(txtDiffBuySellArz);
                    return false;
                }
            }

            // Pattern 2 also needs the tax base that CalcForushArzi uses for the main tax.
            if (txtMakhazMaliatArz.Text == "0" || txtMakhazMaliatArz.Text == "")
            {
                if (KindInvoice == 1 && OlgooInvoice == 2)
                {
                    winMessageDialog win = new winMessageDialog(false, "اطلاعیه", "لطفا ماخذ مالیات بر ارزش افزوده در الگوی فروش ارز را وارد نمایید", "info");
                    win.ShowDialog();
                    Keyboard.Focus(txtMakhazMaliatArz);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rejects typed text that contains any character other than digits and the dot; the number
        /// of dots is not limited, so such text reaches double.Parse and the error dialog in
        /// ChangeValues.
        /// </summary>
        private void txtTedad_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9.]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Handled at window level in the preview phase, so Escape closes and F12 saves wherever
        /// focus is; marking the event handled stops the key from reaching the focused control.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btnExit_Click(sender, e);
                e.Handled = true;
            }
            if (e.Key == Key.F12)
            {
                btnSave_Click(sender, e);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Forwards the Telerik selection event to cbxKalaSelectionChange, which also runs for
        /// programmatic selection changes.
        /// </summary>
        private void cbxKalaSelect_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            cbxKalaSelectionChange();

        }
        /// <summary>
        /// Clears kala and the total label, then, when a code is selected, loads the goods record
        /// and its unit, copies the goods tax rates and subject texts into their boxes, and
        /// recalculates. When the selection is null, kala stays null and ChangeValues stays inert.
        /// </summary>
        public void cbxKalaSelectionChange()
        {
            kala = null;
            lblSumMablagh.Text = $"جمع مبلغ کل ";
            if (cbxKalaSelect.SelectedValue != null)
            {
                using (UnitOfWork db = new UnitOfWork(AppSetting.DbName))
                {
                    long code = long.Parse(cbxKalaSelect.SelectedValue.ToString());
                    kala = db.KalaRepository.GetByCode(code);

                    // Long names are cut for the label: a 55-character name shows its first 40
                    // characters followed by " ...".
                    if (kala.KalaName.Length > 40)
                    {
                        lblSumMablagh.Text = $"جمع مبلغ کل {kala.KalaName.Substring(0, 40)} ...";
                    }
                    else
                    {
                        lblSumMablagh.Text = $"جمع مبلغ کل {kala.KalaName}";
                    }
                    VahedModel vahed = db.VahedRepository.GetById(kala.Vahed);
                    lblVahed.Text = vahed.VahedName;
                    txtNerkhMaliat.Text = kala.NerkhArzesh.ToString();
                    txtMozooSaierMaliat.Text = kala.MozooSaierMaliat;
                    txtNerkhSaierMaliat.Text = kala.NerkhSaierMaliat.ToString();
                    txtMozoSaierVojooh.Text = kala.MozooVojooh;
                    txtNerkhSaierVojooh.Text = kala.NerkhVojooh.ToString();
                    // NerkhPishfarzOjrat can be null; null becomes "0", so the gold tax formula
                    // always has a number to parse.
                    txtNerkhMaliatSoodOjrat.Text = kala.NerkhPishfarzOjrat == null ? "0" : Utilities.ZeroIfEmpty(kala.NerkhPishfarzOjrat.ToString());
                    ChangeValues();
                }
            }
        }
        /// <summary>
        /// A code of 0 clears the selection and any other code selects that goods item by value;
        /// the cast to object gives both branches of the conditional a common type with null.
        /// </summary>
        public void cbxKalaChangeValu(long code)
        {
            cbxKalaSelect.SelectedValue = code == 0 ? null : (object)code;
        }

        /// <summary>
        /// Recalculates on every key release, so totals follow typing; an entry that cannot be
        /// parsed shows the error dialog from ChangeValues.
        /// </summary>
        private void txtTedad_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            ChangeValues();
        }
    }
}
