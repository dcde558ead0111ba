/*
 * Builds an invoice for the tax API from the AddInvoice window's controls and its InvoiceHeader,
 * InvoiceBody and InvoicePay state, then either sends it or only stores it. SendPeymankari and
 * SendKhadamati share one flow. Each fills InvoiceHeader and the shared headerDto, appends rows to
 * the shared bodyDto and paymentDto lists, and wraps them in a single InvoiceDto. Then, unless
 * SaveInvoice is set, it posts the invoice with TaxApiService.Instance.TaxApis.SendInvoices and
 * records the returned Uid and ReferenceNumber. Each phase has its own try/catch that shows a
 * winMessageDialog and returns, so a later phase runs only if every earlier one succeeded;
 * SaveToDatabaseInvoice is the last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ObtaRex.Models;
using ObtaRex.ViewModels;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddInvoice.xaml
    /// </summary>
    public partial class AddInvoice : Window
    {
        #region "INVOICE DTO"

        /// <summary>
        /// Fills the header, body and payment DTOs with a split between the SumNaghd and SumNesie
        /// amounts and per-row shares of SumNaghd, then sends or stores the invoice. It needs
        /// InvoiceHeader's sums (SumInvoice, SumMaliat, SumSaierMaliat, SumMabBaadTakhfif) and
        /// InvoiceBody's row amounts to be computed before it is called.
        /// </summary>
        private void SendPeymankari()
        {
            // Any exception in this block skips the body, payment and send phases: the catch below
            // shows an error dialog and returns.
            try
            {
                long maxRadif = 0;
                #region "Get Max Radif"
                //اگر ویرایش است شماره قبلی
                //اگر ثبت جدید است شماره بعدی
                using (var db = new UnitOfWork(AppSetting.DbName))
                {
                    // IDInvoice of 0 takes the number from GetMaxRadif; any other value reuses the
                    // invoice's stored Radif. The UnitOfWork is disposed as soon as the number is
                    // read.
                    if (IDInvoice == 0)
                    {
                        maxRadif = db.InvoiceRepository.GetMaxRadif();
                    }
                    else
                    {
                        maxRadif = InvoiceHeader.Radif;
                    }
                }
                #endregion

                //--------------------------Calcute Data For Send--------------------------

                #region "Create headerDto"

                InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
                // Casting SelectedValue to int throws if a combo box has no selection, which ends
                // the header phase through its catch.
                InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
                InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
                InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
                InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
                InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
                InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
                InvoiceHeader.Note1 = txtNote1.Text;
                InvoiceHeader.Note2 = txtNote2.Text;
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex;

                // Marja changes only when Mozoo is above 1 and the combo holds typed text with no
                // selected item. In every other case InvoiceHeader.Marja keeps its earlier value,
                // and that value goes out as Irtaxid.
                if ((int)cbxMozoo.SelectedValue > 1 &&
                    (cbxMarja.SelectedValue == null && cbxMarja.Text != null))
                {
                    InvoiceHeader.Marja = cbxMarja.Text;
                }

                // The entered date text becomes a DateTime, and from that a Unix time in
                // milliseconds. Both the shown text and a "yyyy/MM/dd HH:mm:ss" form are stored on
                // the header.
                DateTime dateSodoor = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
                DateTimeOffset dateTimeOffset = new DateTimeOffset(dateSodoor);
                long unixDateTime = dateTimeOffset.ToUnixTimeMilliseconds();

                InvoiceHeader.DateSodoorInvoice = txtDate.Text;
                InvoiceHeader.DateSodoorInvoiceMiladi = dateSodoor.ToString("yyyy/MM/dd HH:mm:ss");
                InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
                InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

                // The creation time is taken from DateTime.Now, read again for each field here.
                // The issue time is turned back from Unix milliseconds into local time so that it
                // can be checked below.
                dateTimeOffset = new DateTimeOffset(DateTime.Now);
                long unixDateTimeNow = dateTimeOffset.ToUnixTimeMilliseconds();
                dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(unixDateTime);
                DateTime dateMiladi = dateTimeOffset.LocalDateTime;

                // The year is checked by its first digit. A year such as 1402 starts with "1", so
                // both dateMiladi and the stored Miladi text are passed through ConvertToMiladi
                // again; a year such as 2024 is left as it is.
                if (dateMiladi.Year.ToString().Substring(0, 1) == "1")
                {
                    dateMiladi = Utilities.ConvertToMiladi(dateMiladi);
                    InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(dateSodoor).ToString("yyyy/MM/dd HH:mm:ss");
                }

                dateTimeOffset = new DateTimeOffset(dateMiladi);
                long unixDateTimeMiladi = dateTimeOffset.ToUnixTimeMilliseconds();
                // The tax id is built from the company's IdTaxCompany, the row number chosen above
                // and the checked date. The same date, as Unix milliseconds, becomes Indatim.
                string taxIdGenerate = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(InvoiceHeader.IdTaxCompany, maxRadif, dateMiladi);

                // The base amount in every branch is SumInvoice − SumSaierMaliat − SumMaliat.
                // Value 1 puts all of it in SumNaghd, value 2 puts all of it in SumNesie, and any
                // other value splits it using the amount typed in txtMablaghNaghd.
                if ((int)cbxKindTasvie.SelectedValue == 1)
                {
                    InvoiceHeader.Tasvie = 1;
                    InvoiceHeader.SumNesie = 0;
                    InvoiceHeader.SumNaghd = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat;

                }
                else if ((int)cbxKindTasvie.SelectedValue == 2)
                {
                    InvoiceHeader.Tasvie = 2;
                    InvoiceHeader.SumNaghd = 0;
                    InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat;

                }
                else
                {
                    InvoiceHeader.Tasvie = 3;
                    // Example: SumInvoice 1100, SumMaliat 100, SumSaierMaliat 0 and 400 typed
                    // gives a base of 1000, so SumNesie is 600 and SumNaghd is 400. If 1000 is
                    // typed, SumNesie is first 0, and the next line then adds the two taxes back,
                    // making it 100.
                    InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat - double.Parse(txtMablaghNaghd.Text);
                    InvoiceHeader.SumNesie = InvoiceHeader.SumNesie <= 0 ? (InvoiceHeader.SumNesie + InvoiceHeader.SumSaierMaliat + InvoiceHeader.SumMaliat) : InvoiceHeader.SumNesie;
                    
                    // Unlike the other text fields, txtMablaghNaghd is parsed without ZeroIfEmpty,
                    // so an empty box throws and ends in the header error dialog. A negative value
                    // is stored as 0.
                    InvoiceHeader.SumNaghd = double.Parse(txtMablaghNaghd.Text);
                    InvoiceHeader.SumNaghd = InvoiceHeader.SumNaghd <= 0 ? 0 : InvoiceHeader.SumNaghd;
                }

                InvoiceHeader.TaxId = taxIdGenerate;

                double sumMalety = 0;

                // Each row gets a share of SumNaghd in proportion to its amount, rounded down.
                // Example: SumMablagh 500, SumNaghd 400, SumMabBaadTakhfif 1000 gives Naghd =
                // floor(200) = 200. When SumMabBaadTakhfif is 0 the result is Infinity or NaN, and
                // the decimal casts in the body phase then throw.
                foreach (InvoiceDetailViewModel item in InvoiceBody)
                {
                    item.Naghd = Math.Floor(item.SumMablagh * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                    item.SumMaliatAzPardakht = Math.Floor(item.MabMaliat * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                    sumMalety += item.SumMaliatAzPardakht;
                }

                // The header total is the sum of the rounded-down row shares, not a share of the
                // header sums. It can therefore be lower than a direct proportional figure.
                InvoiceHeader.SumMaliatAzPardakht = Math.Floor(sumMalety);

                // The code is padded with zeros to ten digits: 123 becomes "0000000123", and an
                // empty box becomes "0000000000". Non-digit text makes long.Parse throw.
                string code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");

                // Empty optional strings are sent as null rather than "". Insr is null when the
                // first rule in cbxRuleOfSend is selected, and otherwise carries the selected
                // index.
                headerDto = new InvoiceHeaderDto()
                {
                    Taxid = taxIdGenerate,
                    Indatim = unixDateTimeMiladi,
                    Indati2m = unixDateTimeNow,
                    Inty = InvoiceHeader.Kind,
                    Inno = code,
                    Irtaxid = InvoiceHeader.Marja,
                    Inp = InvoiceHeader.Olgoo,
                    Ins = InvoiceHeader.Mozoo,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,
                    Tob = InvoiceHeader.KindCustomer,
                    Bid = InvoiceHeader.NationalCodeCustomer == "" ? null : InvoiceHeader.NationalCodeCustomer,
                    Tinb = InvoiceHeader.CodeEghtesadiCustomer == "" ? null : InvoiceHeader.CodeEghtesadiCustomer,
                    Sbc = InvoiceHeader.CodeShobeCompany == "" ? null : InvoiceHeader.CodeShobeCompany,
                    Bpc = InvoiceHeader.CodePostiCustomer == "" ? null : InvoiceHeader.CodePostiCustomer,
                    Bbc = InvoiceHeader.CodeShobeCustomer == "" ? null : InvoiceHeader.CodeShobeCustomer,
                    Crn = InvoiceHeader.SabtGharardadId == "" ? null : InvoiceHeader.SabtGharardadId,
                    Tprdis = (decimal)InvoiceHeader.SumMabGhablTakhfif,
                    Tdis = (decimal)InvoiceHeader.SumTakhfif,
                    Tadis = (decimal)InvoiceHeader.SumMabBaadTakhfif,
                    Tvam = (decimal)InvoiceHeader.SumMaliat,
                    Todam = (decimal)InvoiceHeader.SumSaierMaliat,
                    Tbill = (decimal)InvoiceHeader.SumInvoice,
                    Setm = InvoiceHeader.Tasvie,
                    Cap = (decimal)InvoiceHeader.SumNaghd,
                    Insp = (decimal)InvoiceHeader.SumNesie,
                    Tvop = (decimal)InvoiceHeader.SumMaliatAzPardakht,
                    Tax17 = decimal.Parse(InvoiceHeader.Tax17.ToString()),
                    Insr = cbxRuleOfSend.SelectedIndex == 0 ? (int?)null : cbxRuleOfSend.SelectedIndex,
                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text
                };
                #endregion
            }
            catch (Exception ew)
            {
                // The dialog shows a fixed header-error text followed by the exception message.
                // The method then returns, so nothing is sent or saved.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }

            // Rows are appended to the shared bodyDto list; this method does not clear it.
            try
            {

                #region "Create bodyDto"

                //Create bodyDto
                foreach (InvoiceDetailViewModel obj in InvoiceBody)
                {
                    #region "bodyDto"
                    // Currency fields (Cfee, Exr) become null when their value is 0, and Cut
                    // becomes null when empty. Cop and Vop carry the per-row shares computed in
                    // the header phase.
                    bodyDto.Add(new InvoiceBodyDto
                    {
                        Sstid = obj.KalaIdTax,
                        Sstt = obj.KalaName,
                        Am = (decimal)obj.Tedad,
                        Mu = obj.VahedId.ToString(),
                        Fee = (decimal)obj.Mablagh,
                        Cfee = (decimal)obj.MizanArz == 0 ? (decimal?)null : (decimal)obj.MizanArz,
                        Cut = obj.NoeArz == "" ? null : obj.NoeArz,
                        Exr = (decimal)obj.NerkhArzBaRial == 0 ? (decimal?)null : (decimal)obj.NerkhArzBaRial,
                        Prdis = (decimal)obj.MabGhablTakhfif,
                        Dis = (decimal)obj.MabTakhfif,
                        Adis = (decimal)obj.MabBaadTakhfif,
                        Vra = (decimal)obj.NerkhMaliat,
                        Vam = (decimal)obj.MabMaliat,
                        Odt = obj.MozooSaierMaliat,
                        Odr = (decimal)obj.NerkhSaierMaliat,
                        Odam = (decimal)obj.MabSaierMaliat,
                        Olt = obj.MozooSaierVojooh,
                        Olr = (decimal)obj.NerkhSaierVojooh,
                        Olam = (decimal)obj.MabSaierVojooh,

                        Cop = (decimal)obj.Naghd,
                        Vop = (decimal)obj.SumMaliatAzPardakht,

                        Bsrn = obj.HagholAmalId == "" ? null : obj.HagholAmalId,
                        Tsstam = (decimal)obj.SumMablagh,

                    });
                    #endregion
                }

                #endregion
            }
            catch (Exception ew)
            {
                // A failed conversion, such as a NaN or infinite share cast to decimal, ends the
                // method here with the body-error dialog.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }


            try
            {
                #region "Create paymentDto"

                #region "PaymentDto"

                //Create paymentDto
                foreach (InvoicePayViewModel item in InvoicePay)
                {
                    // Pv takes SumPay cast to long, which drops any fractional part: 1234.9
                    // becomes 1234. Payment rows are appended to the shared paymentDto list; this
                    // method does not clear it.
                    paymentDto.Add(new PaymentDto
                    {
                        Iinn = item.NumSwich == "" ? null : item.NumSwich,
                        Acn = item.NumPazirande == "" ? null : item.NumPazirande,
                        Trmn = item.NumPayane == "" ? null : item.NumPayane,
                        Pmt = item.KindPardakht,
                        Trn = item.NumPeygiri == "" ? null : item.NumPeygiri,
                        Pcn = item.NumKart == "" ? null : item.NumKart,
                        Pid = item.NationalCode == "" ? null : item.NationalCode,
                        Pv = (long)item.SumPay
                    });
                }
                #endregion

                #endregion
            }
            catch (Exception ew)
            {
                // The payment-error dialog returns before the send step, so no InvoiceDto is
                // built.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }

            //--------------------------Send Data--------------------------


            List<InvoiceDto> invoiceDto = new List<InvoiceDto>
            {
                new InvoiceDto(){Body=bodyDto,Header=headerDto,Payments=paymentDto}
            };

            try
            {

                // With SaveInvoice set, no network call is made and Uid and RefrenceId stay as
                // they were. Control still reaches SaveToDatabaseInvoice below.
                if (SaveInvoice)
                {
                    // SendAllAuto only suppresses success dialogs; error dialogs are shown either
                    // way.
                    if (SendAllAuto == false)
                    {
                        winMessageDialog winMessageDialog = new winMessageDialog(false, "عملیات موفق",
                            "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        winMessageDialog.ShowDialog();
                    }
                }
                else
                {
                    // Only the first PacketResponse is read, because the list holds a single
                    // invoice. An empty Result makes First throw, which lands in the catch below.
                    PacketResponse packetResponse = TaxApiService.Instance.TaxApis.SendInvoices(invoiceDto).Body.Result.First();
                    string uid = packetResponse.Uid;
                    string referenceNumber = packetResponse.ReferenceNumber;

                    // These are set before SaveToDatabaseInvoice runs, so the database save can
                    // store them.
                    InvoiceHeader.RefrenceId = referenceNumber;
                    InvoiceHeader.UId = uid;

                    if (SendAllAuto == false)
                    {
                        winMessageDialog winMessageDialog = new winMessageDialog(false, "عملیات موفق",
                            "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        winMessageDialog.ShowDialog();
                    }

                }
            }
            catch (Exception ew)
            {
                // A send failure returns here, so the invoice is not written to the local
                // database. The header fields already changed above stay changed in memory.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در سامانه مودیان" +
                                                                                         Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }

            try
            {
                // Runs after a successful send or a save-only pass. Its failure only shows a
                // dialog, because nothing follows it.
                SaveToDatabaseInvoice();
            }
            catch (Exception ew)
            {
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Follows the same phases as SendPeymankari, with these differences: Tasvie is always 1,
        /// and no cash or credit split and no per-row shares are computed. The header adds Billid
        /// from txtShomareGhabz and leaves out Crn, Setm, Cap, Insp and Tvop. The body leaves out
        /// the currency and per-row payment fields.
        /// </summary>
        private void SendKhadamati()
        {
            try
            {

                long maxRadif = 0;
                #region "Get Max Radif"
                //اگر ویرایش است شماره قبلی
                //اگر ثبت جدید است شماره بعدی
                using (var db = new UnitOfWork(AppSetting.DbName))
                {
                    // The row number is chosen the same way as in SendPeymankari: GetMaxRadif for
                    // a new invoice, or the stored Radif when editing.
                    if (IDInvoice == 0)
                    {
                        maxRadif = db.InvoiceRepository.GetMaxRadif();
                    }
                    else
                    {
                        maxRadif = InvoiceHeader.Radif;
                    }
                }
                #endregion

                //--------------------------Calcute Data For Send--------------------------

                #region "Create headerDto"

                InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
                // The same combo casts as in SendPeymankari; an empty selection throws and leads
                // to the header error dialog.
                InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
                InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
                InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
                InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
                InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
                InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
                InvoiceHeader.Note1 = txtNote1.Text;
                InvoiceHeader.Note2 = txtNote2.Text;
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex;

                // Marja is updated under the same condition as in SendPeymankari, so in other
                // cases the earlier value is sent as Irtaxid.
                if ((int)cbxMozoo.SelectedValue > 1 &&
                    (cbxMarja.SelectedValue == null && cbxMarja.Text != null))
                {
                    InvoiceHeader.Marja = cbxMarja.Text;
                }

                // The same date handling as in SendPeymankari: Unix milliseconds for the issue
                // time and for now, plus both text forms stored on the header.
                DateTime dateSodoor = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
                DateTimeOffset dateTimeOffset = new DateTimeOffset(dateSodoor);
                long unixDateTime = dateTimeOffset.ToUnixTimeMilliseconds();

                InvoiceHeader.DateSodoorInvoice = txtDate.Text;
                InvoiceHeader.DateSodoorInvoiceMiladi = dateSodoor.ToString("yyyy/MM/dd HH:mm:ss");
                InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
                InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

                dateTimeOffset = new DateTimeOffset(DateTime.Now);
                long unixDateTimeNow = dateTimeOffset.ToUnixTimeMilliseconds();
                dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(unixDateTime);
                DateTime dateMiladi = dateTimeOffset.LocalDateTime;

                // The same first-digit year check as in SendPeymankari: a year starting with "1"
                // is converted again with ConvertToMiladi.
                if (dateMiladi.Year.ToString().Substring(0, 1) == "1")
                {
                    dateMiladi = Utilities.ConvertToMiladi(dateMiladi);
                    InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(dateSodoor).ToString("yyyy/MM/dd HH:mm:ss");
                }

                dateTimeOffset = new DateTimeOffset(dateMiladi);
                long unixDateTimeMiladi = dateTimeOffset.ToUnixTimeMilliseconds();
                // The tax id is built from the same three inputs as in SendPeymankari.
                string taxIdGenerate = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(InvoiceHeader.IdTaxCompany, maxRadif, dateMiladi);

                // Tasvie is fixed at 1, and SumNaghd and SumNesie are left unchanged.
                InvoiceHeader.Tasvie = 1;
                InvoiceHeader.TaxId = taxIdGenerate;

                // sumMalety stays 0, so SumMaliatAzPardakht is always stored as 0 here.
                double sumMalety = 0;
                InvoiceHeader.SumMaliatAzPardakht = Math.Floor(sumMalety);

                // The same ten-digit zero padding as in SendPeymankari.
                string code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");

                // Billid is null when txtShomareGhabz is empty. Setm, Cap, Insp and Tvop are not
                // set on this DTO.
                headerDto = new InvoiceHeaderDto()
                {
                    Taxid = taxIdGenerate,
                    Indatim = unixDateTimeMiladi,
                    Indati2m = unixDateTimeNow,
                    Inty = InvoiceHeader.Kind,
                    Inno = code,
                    Irtaxid = InvoiceHeader.Marja,
                    Inp = InvoiceHeader.Olgoo,
                    Ins = InvoiceHeader.Mozoo,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,
                    Tob = InvoiceHeader.KindCustomer,
                    Bid = InvoiceHeader.NationalCodeCustomer == "" ? null : InvoiceHeader.NationalCodeCustomer,
                    Tinb = InvoiceHeader.CodeEghtesadiCustomer == "" ? null : InvoiceHeader.CodeEghtesadiCustomer,
                    Sbc = InvoiceHeader.CodeShobeCompany == "" ? null : InvoiceHeader.CodeShobeCompany,
                    Bpc = InvoiceHeader.CodePostiCustomer == "" ? null : InvoiceHeader.CodePostiCustomer,
                    Bbc = InvoiceHeader.CodeShobeCustomer == "" ? null : InvoiceHeader.CodeShobeCustomer,
                    Billid = txtShomareGhabz.Text == "" ? null : txtShomareGhabz.Text,
                    Tprdis = (decimal)InvoiceHeader.SumMabGhablTakhfif,
                    Tdis = (decimal)InvoiceHeader.SumTakhfif,
                    Tadis = (decimal)InvoiceHeader.SumMabBaadTakhfif,
                    Tvam = (decimal)InvoiceHeader.SumMaliat,
                    Todam = (decimal)InvoiceHeader.SumSaierMaliat,
                    Tbill = (decimal)InvoiceHeader.SumInvoice,
                    Tax17 = decimal.Parse(InvoiceHeader.Tax17.ToString()),
                    Insr = cbxRuleOfSend.SelectedIndex == 0 ? (int?)null : cbxRuleOfSend.SelectedIndex,
                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text
                };
                #endregion

            }
            catch (Exception ew)
            {
                // The same header-error dialog and early return as in SendPeymankari.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }

            try
            {



                #region "Create bodyDto"

                //Create bodyDto
                foreach (InvoiceDetailViewModel obj in InvoiceBody)
                {
                    #region "bodyDto"
                    // Rows are appended to the shared bodyDto list without the Cfee, Cut, Exr, Cop
                    // and Vop fields.
                    bodyDto.Add(new InvoiceBodyDto
                    {
                        Sstid = obj.KalaIdTax,
                        Sstt = obj.KalaName,
                        Am = (decimal)obj.Tedad,
                        Mu = obj.VahedId.ToString(),
                        Fee = (decimal)obj.Mablagh,
                        Prdis = (decimal)obj.MabGhablTakhfif,
                        Dis = (decimal)obj.MabTakhfif,
                        Adis = (decimal)obj.MabBaadTakhfif,
                        Vra = (decimal)obj.NerkhMaliat,
                        Vam = (decimal)obj.MabMaliat,
                        Odt = obj.MozooSaierMaliat,
                        Odr = (decimal)obj.NerkhSaierMaliat,
                        Odam = (decimal)obj.MabSaierMaliat,
                        Olt = obj.MozooSaierVojooh,
                        Olr = (decimal)obj.NerkhSaierVojooh,
                        Olam = (decimal)obj.MabSaierVojooh,

                        Bsrn = obj.HagholAmalId == "" ? null : obj.HagholAmalId,
                        Tsstam = (decimal)obj.SumMablagh,

                    });
                    #endregion
                }

                #endregion
            }
            catch (Exception ew)
            {
                // A body conversion error stops the method before the payment phase.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }


            try
            {
                #region "Create paymentDto"

                #region "PaymentDto"

                //Create paymentDto
                foreach (InvoicePayViewModel item in InvoicePay)
                {
                    // Payment rows are built exactly as in SendPeymankari, with empty strings sent
                    // as null and SumPay truncated to long.
                    paymentDto.Add(new PaymentDto
                    {
                        Iinn = item.NumSwich == "" ? null : item.NumSwich,
                        Acn = item.NumPazirande == "" ? null : item.NumPazirande,
                        Trmn = item.NumPayane == "" ? null : item.NumPayane,
                        Pmt = item.KindPardakht,
                        Trn = item.NumPeygiri == "" ? null : item.NumPeygiri,
                        Pcn = item.NumKart == "" ? null : item.NumKart,
                        Pid = item.NationalCode == "" ? null : item.NationalCode,
                        Pv = (long)item.SumPay
                    });
                }
                #endregion

                #endregion
            }
            catch (Exception ew)
            {
                // A payment conversion error stops the method before sending or saving.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }

            //--------------------------Send Data--------------------------


            List<InvoiceDto> invoiceDto = new List<InvoiceDto>
            {
                new InvoiceDto(){Body=bodyDto,Header=headerDto,Payments=paymentDto}
            };

            try
            {

                // A save-only pass skips the network call but still reaches SaveToDatabaseInvoice.
                if (SaveInvoice)
                {
                    if (SendAllAuto == false)
                    {
                        winMessageDialog winMessageDialog = new winMessageDialog(false, "عملیات موفق",
                            "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        winMessageDialog.ShowDialog();
                    }
                }
                else
                {
                    // Only the first response is used. An empty result or a failed call goes to
                    // the catch below, which skips the database save.
                    PacketResponse packetResponse = TaxApiService.Instance.TaxApis.SendInvoices(invoiceDto).Body.Result.First();
                    string uid = packetResponse.Uid;
                    string referenceNumber = packetResponse.ReferenceNumber;

                    InvoiceHeader.RefrenceId = referenceNumber;
                    InvoiceHeader.UId = uid;

                    // The success dialog is shown only when SendAllAuto is false.
                    if (SendAllAuto == false)
                    {
                        winMessageDialog winMessageDialog = new winMessageDialog(false, "عملیات موفق",
                            "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        winMessageDialog.ShowDialog();
                    }

                }
            }
            catch (Exception ew)
            {
                // Returning here leaves the invoice unsaved locally, although InvoiceHeader
                // already holds the new header values.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در سامانه مودیان" +
                                                                                         Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
                return;
            }

            try
            {
                // Stores the invoice, including the Uid and RefrenceId set above when it was sent.
                SaveToDatabaseInvoice();
            }
            catch (Exception ew)
            {
                // A database error is reported in a dialog, and the method then ends.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + ew.Message, "error");
                winMessageDialog.ShowDialog();
            }
        }
        #endregion
    }
}
