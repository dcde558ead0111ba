/*
 * Builds one sales invoice from this window's controls and its InvoiceHeader, InvoiceBody and
 * InvoicePay state, turns it into TaxCollectData DTOs, and then either only saves it locally or
 * sends it through TaxApiService before saving. SendForush and SendForushArzi run the same steps
 * in the same order: fill the header and derived sums, generate the tax id, split amounts per
 * line, build the body and payment DTOs, wrap them into a one-item InvoiceDto list, send or skip,
 * then call SaveToDatabaseInvoice. Each step sits in its own try block, and any exception shows an
 * error dialog and returns, so no later step runs. The results go into the shared fields
 * headerDto, bodyDto and paymentDto. SendForushArzi also fills the currency fields of each line
 * and the passport field of the header.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Content;
using static TaxCollectData.Library.Business.TaxApiService;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddInvoice.xaml
    /// </summary>
    public partial class AddInvoice : Window
    {
        #region InvoiceTax

        /// <summary>
        /// Writes the form values and derived amounts back into InvoiceHeader and the InvoiceBody
        /// items before anything is sent, so the local save at the end stores the same figures that
        /// were sent.
        /// </summary>
        private void SendForush()
        {
            // Holds a single invoice; the send step reads only the first result of the response,
            // which matches this one-item list.
            List<InvoiceDto> lst = new List<InvoiceDto>();
            try
            {
                #region Header
                //--------------------------------header---------------------------

                long Radif = 0;
                // The UnitOfWork is disposed as soon as Radif is known; the database is only
                // opened here to read the next Radif for a new invoice.
                using (UnitOfWork uw = new UnitOfWork(AppSetting.DbName))
                {
                    // IDInvoice 0 means the invoice has no saved record yet, so it takes
                    // GetMaxRadif from the repository. An existing invoice keeps its stored Radif,
                    // which keeps its tax id stable when it is sent again.
                    if (IDInvoice == 0)
                    {
                        Radif = uw.InvoiceRepository.GetMaxRadif();
                    }
                    else
                    {
                        Radif = InvoiceHeader.Radif;
                    }
                }
                // ZeroIfEmpty lets an empty code box parse as 0, but non-numeric text makes
                // long.Parse throw, and the header catch below reports it.
                InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
                // Unboxing a null SelectedValue to int throws, so every one of these combo boxes
                // must have a selection, or the header step fails with the header error dialog.
                InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
                InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
                InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
                InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
                InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
                InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
                InvoiceHeader.Note1 = txtNote1.Text;
                InvoiceHeader.Note2 = txtNote2.Text;
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex;
                // Marja is taken from the typed text only when Mozoo is above 1 and nothing is
                // selected from the list; in every other case InvoiceHeader.Marja keeps whatever
                // value it already had.
                if ((int)cbxMozoo.SelectedValue > 1 && cbxMarja.SelectedValue == null)
                {
                    if (cbxMarja.Text != null)
                    {
                        InvoiceHeader.Marja = cbxMarja.Text;
                    }

                }

                // m_Date is local time, and new DateTimeOffset(m_Date) applies the machine's
                // offset, so Date1 is the UTC epoch in milliseconds for that local moment.
                var m_Date = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
                var dateOffset = new DateTimeOffset(m_Date);
                long Date1 = dateOffset.ToUnixTimeMilliseconds();
                InvoiceHeader.DateSodoorInvoice = txtDate.Text;
                InvoiceHeader.DateSodoorInvoiceMiladi = m_Date.ToString("yyyy/MM/dd HH:mm:ss");
                InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
                InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                // Date2 is the current time as Unix milliseconds and becomes Indati2m; it is read
                // separately from the DateTime.Now calls above, so the values can differ by a few
                // milliseconds.
                var dateOffset2 = new DateTimeOffset(DateTime.Now);
                long Date2 = dateOffset2.ToUnixTimeMilliseconds();

                //------------------------
                var dto = DateTimeOffset.FromUnixTimeMilliseconds(Date1);
                // Converting Date1 back gives the same local DateTime, which is the value the year
                // check and the tax id generator work on.
                var date_dto = dto.LocalDateTime;
                //در صورتی که تاریخ شمسی باشد باید آن را به میلادی تبدیل کنیم 
                int year = date_dto.Year;
                // Any year whose first digit is 1, such as 1402, is treated as a Shamsi year and
                // converted. A year like 2024 skips this branch and is used as it is.
                if (year.ToString().Substring(0, 1) == "1")
                {
                    date_dto = Utilities.ConvertToMiladi(date_dto);
                    InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(m_Date).ToString("yyyy/MM/dd HH:mm:ss");
                }
                // Date1 is computed again from the possibly converted date_dto, so Indatim and the
                // tax id generated next from IdTaxCompany, Radif and date_dto describe the same
                // date.
                var dateOffset1 = new DateTimeOffset(date_dto);
                Date1 = dateOffset1.ToUnixTimeMilliseconds();
                //-------------------TaxID-------------------
                string taxId = TaxApiService.Instance.TaxIdGenerator
                .GenerateTaxId(InvoiceHeader.IdTaxCompany, Radif, date_dto);
                //---------------فروش-------------------

                if ((int)cbxKindTasvie.SelectedValue == 1)//نقدی تصویه
                {
                    // For the first settlement kind the whole amount without taxes is cash.
                    // Example: SumInvoice 1,100,000, SumMaliat 100,000 and SumSaierMaliat 0 give
                    // SumNaghd 1,000,000 and SumNesie 0.
                    InvoiceHeader.Tasvie = 1;
                    InvoiceHeader.SumNesie = 0;
                    InvoiceHeader.SumNaghd = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat;
                }
                else if ((int)cbxKindTasvie.SelectedValue == 2)//نسیه تصویه
                {
                    // The second kind is the mirror of the first: the same amount without taxes
                    // goes to SumNesie and SumNaghd is 0.
                    InvoiceHeader.Tasvie = 2;
                    InvoiceHeader.SumNaghd = 0;
                    InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat;
                }
                else //  تسویه نسیه و نقدی
                {
                    // Any other selected value is treated as kind 3, a mix where txtMablaghNaghd
                    // gives the cash part.
                    InvoiceHeader.Tasvie = 3;
                    // Here txtMablaghNaghd is parsed without ZeroIfEmpty, so an empty box throws
                    // and the header catch shows its dialog. Example: 1,100,000 - 0 - 100,000 -
                    // 400,000 gives SumNesie 600,000.
                    InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat - double.Parse(txtMablaghNaghd.Text);
                    // If the cash entered covers the whole amount, the taxes are added back.
                    // Example: cash 1,050,000 gives -50,000, then -50,000 + 0 + 100,000 = 50,000.
                    InvoiceHeader.SumNesie = InvoiceHeader.SumNesie <= 0 ? InvoiceHeader.SumNesie + InvoiceHeader.SumSaierMaliat + InvoiceHeader.SumMaliat : InvoiceHeader.SumNesie;
                    // A zero or negative cash entry is stored as 0, and SumNesie keeps the value
                    // computed above.
                    InvoiceHeader.SumNaghd = double.Parse(txtMablaghNaghd.Text);
                    InvoiceHeader.SumNaghd = InvoiceHeader.SumNaghd <= 0 ? 0 : InvoiceHeader.SumNaghd;
                }

                // InvoiceHeader.TaxId is set only after the settlement figures parse, so a parse
                // failure above leaves the previous TaxId in place.
                InvoiceHeader.TaxId = taxId;

                // Accumulates the per-line tax share so the header total equals the sum of the
                // floored line values.
                double SumMalCom = 0;
                //-------------------------Invoice Body -----------------
                foreach (var item in InvoiceBody)
                {
                    //---------پرداخت نقدی
                    if (InvoiceHeader.SumMabBaadTakhfif == 0)
                    {
                        // With SumMabBaadTakhfif at 0 the ratio below would divide by zero, so
                        // every line gets zero cash and zero tax share instead.
                        item.Naghd = 0;
                        item.SumMaliatAzPardakht = 0;
                        SumMalCom += item.SumMaliatAzPardakht;
                    }
                    else
                    {
                        // Each line's cash and tax share scale by SumNaghd / SumMabBaadTakhfif and
                        // are floored. Example: SumMablagh 550,000, MabMaliat 50,000, SumNaghd
                        // 400,000 and SumMabBaadTakhfif 1,000,000 give Naghd 220,000 and
                        // SumMaliatAzPardakht 20,000.
                        item.Naghd = Math.Floor(item.SumMablagh * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                        item.SumMaliatAzPardakht = Math.Floor(item.MabMaliat * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                        SumMalCom += item.SumMaliatAzPardakht;
                    }
                }

                // The sum is already made of whole numbers, so this Floor only guards against
                // fractional rounding in the double total.
                InvoiceHeader.SumMaliatAzPardakht = Math.Floor(SumMalCom);
                // D10 pads the code to ten digits for Inno, for example 123 becomes "0000000123".
                // Empty optional strings are sent as null in the header below, and Insr is null
                // when the first rule index, 0, is selected. Tax17 goes from double to decimal
                // through its string form under the current culture.
                string CodeInvoice = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");


                //------------------------------------
                headerDto = new InvoiceHeaderDto
                {
                    Taxid = taxId,
                    Indatim = Date1,
                    Indati2m = Date2,
                    Inty = InvoiceHeader.Kind,
                    Inno = CodeInvoice,
                    Irtaxid = InvoiceHeader.Marja,
                    Inp = InvoiceHeader.Olgoo,
                    Ins = InvoiceHeader.Mozoo,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,
                    //----------------------------customer
                    Tob = InvoiceHeader.KindCustomer,
                    Bid = InvoiceHeader.NationalCodeCustomer == "" ? null : InvoiceHeader.NationalCodeCustomer,
                    Tinb = InvoiceHeader.CodeEghtesadiCustomer == "" ? null : InvoiceHeader.CodeEghtesadiCustomer,
                    Sbc = InvoiceHeader.CodeShobeCompany == "" ? null : InvoiceHeader.CodeShobeCompany,
                    Bpc = InvoiceHeader.CodePostiCustomer == "" ? null : InvoiceHeader.CodePostiCustomer,
                    Bbc = InvoiceHeader.CodeShobeCustomer == "" ? null : InvoiceHeader.CodeShobeCustomer,
                    Scln = txtCodeParvaneGomroki.Text == "" ? null : txtCodeParvaneGomroki.Text,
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
            catch (Exception ex)
            {
                // Any exception in the header step ends the method here, so bodyDto and paymentDto
                // are not rebuilt and nothing is sent or saved.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            // The body step reads the Naghd and SumMaliatAzPardakht values that the header step
            // wrote into each InvoiceBody item, so it has to run after that step.
            try
            {
                #region Body

                // A new list replaces the previous bodyDto, so sending again does not append
                // duplicate lines.
                bodyDto = new List<InvoiceBodyDto>();
                //---------------------------


                foreach (var item in InvoiceBody)
                {
                    // Each item maps one to one from its double fields cast to decimal; a double
                    // too large for decimal makes the cast throw, which the body catch reports. An
                    // empty HagholAmalId is sent as null.
                    var body = new InvoiceBodyDto
                    {
                        Sstid = item.KalaIdTax, //--کد کالا در قوانین مالیاتی
                        Sstt = item.KalaName,
                        Am = (decimal)item.Tedad,
                        Mu = item.VahedId.ToString(),
                        Fee = (decimal)item.Mablagh,
                        Prdis = (decimal)item.MabGhablTakhfif,
                        Dis = (decimal)item.MabTakhfif,
                        Adis = (decimal)item.MabBaadTakhfif,
                        Vra = (decimal)item.NerkhMaliat,
                        Vam = (decimal)item.MabMaliat,
                        Odt = item.MozooSaierMaliat,
                        Odr = (decimal)item.NerkhSaierMaliat,
                        Odam = (decimal)item.MabSaierMaliat,
                        Olt = item.MozooSaierVojooh,
                        Olr = (decimal)item.NerkhSaierVojooh,
                        Olam = (decimal)item.MabSaierVojooh,
                        Cop = (decimal)item.Naghd,
                        Vop = (decimal)item.SumMaliatAzPardakht,
                        Bsrn = item.HagholAmalId == "" ? null : item.HagholAmalId,
                        Tsstam = (decimal)item.SumMablagh
                    };
                    // The lines keep the order of InvoiceBody.
                    bodyDto.Add(body);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A body failure stops the method before payments are built, and headerDto is left
                // holding the new header.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            // Payments come from InvoicePay, which is not touched by the header or body steps.
            try
            {
                #region payment
                // A fresh list again; an empty InvoicePay gives an empty Payments list rather than
                // null.
                paymentDto = new List<PaymentDto>();
                foreach (var pay in InvoicePay)
                {
                    // Each empty payment string is sent as null; non-empty values pass through
                    // unchanged.
                    var NumSwich = pay.NumSwich == "" ? null : pay.NumSwich;
                    var NumPazirandePay = pay.NumPazirande == "" ? null : pay.NumPazirande;
                    var NumPayane = pay.NumPayane == "" ? null : pay.NumPayane;
                    var NumPeygiri = pay.NumPeygiri == "" ? null : pay.NumPeygiri;
                    var NumCart = pay.NumKart == "" ? null : pay.NumKart;
                    var NationalCodePay = pay.NationalCode == "" ? null : pay.NationalCode;


                    // Pv casts SumPay to long, which drops any fraction, so 1500.9 becomes 1500.
                    var payment = new PaymentDto
                    {
                        Iinn = NumSwich,
                        Acn = NumPazirandePay,
                        Trmn = NumPayane,
                        Pmt = pay.KindPardakht,
                        Trn = NumPeygiri,
                        Pcn = NumCart,
                        Pid = NationalCodePay,
                        Pv = (long)pay.SumPay
                    };
                    // Payments keep the order of InvoicePay.
                    paymentDto.Add(payment);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A payment failure returns before the InvoiceDto is built, so nothing is sent or
                // saved.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            #region ارسال صورتحساب به سامانه
            // This step is outside any try block; it only wraps the three DTO parts built above.
            lst.Add(new InvoiceDto
            {
                Body = bodyDto,
                Header = headerDto,
                Payments = paymentDto
            });
            #endregion

            #region ارسال صورت حساب به سامانه مودیان

            // The send step decides between saving locally only and sending through the API; both
            // paths go on to SaveToDatabaseInvoice.
            try
            {
                #region save to database
                // With SaveInvoice set, no API call is made, so RefrenceId and UId keep their
                // previous values. The message tells the user the invoice has only been stored and
                // must be opened and sent again.
                if (SaveInvoice)
                {
                    // SendAllAuto suppresses the success dialogs, so batch sending does not stop
                    // at each invoice.
                    if (!SendAllAuto)
                    {
                        winMessageDialog win = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        win.ShowDialog();
                    }
                }
                else
                {
                    // Only the first result is read, which fits the one-item lst. An empty result
                    // makes First throw InvalidOperationException, and the catch below reports it
                    // as a service error.
                    var response = TaxApiService.Instance.TaxApis.SendInvoices(lst).Body.Result.First();
                    var uid = response.Uid;
                    var reference = response.ReferenceNumber;
                    // The reference and Uid are stored on InvoiceHeader before the local save, so
                    // SaveToDatabaseInvoice runs with them already set.
                    InvoiceHeader.RefrenceId = reference;
                    InvoiceHeader.UId = uid;
                    if (!SendAllAuto)
                    {
                        var win = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        win.ShowDialog();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A failed send returns here, so SaveToDatabaseInvoice is skipped and the local
                // record is not written for this attempt.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در سامانه مودیان" + Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }
            // The local save runs only after a successful send, or after the save-only path.
            try
            {
                #region save inv to db

                // Both the save-only path and the send path reach this call; it is the last step
                // of the method.
                SaveToDatabaseInvoice();


                #endregion
            }
            catch (Exception ex)
            {
                // A database failure is reported after a send may already have succeeded, so in
                // that case the header holds a reference and Uid that were not stored locally.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            #endregion
        }

        /// <summary>
        /// Foreign-currency variant of SendForush: the same steps and the same order, with the
        /// currency fields Cfee, Cut, Exr, Cpr and Sovat on each line and Bpn on the header.
        /// </summary>
        private void SendForushArzi()
        {
            // As in SendForush, a one-item list, whose first response result is read.
            List<InvoiceDto> lst = new List<InvoiceDto>();
            try
            {
                #region Header
                //--------------------------------header---------------------------

                long Radif = 0;
                // Radif comes from GetMaxRadif only for an unsaved invoice (IDInvoice 0); a saved
                // invoice reuses InvoiceHeader.Radif.
                using (UnitOfWork uw = new UnitOfWork(AppSetting.DbName))
                {
                    if (IDInvoice == 0)
                    {
                        Radif = uw.InvoiceRepository.GetMaxRadif();
                    }
                    else
                    {
                        Radif = InvoiceHeader.Radif;
                    }
                }
                // These parses and unboxing casts throw on bad or missing input, and the header
                // catch of this method reports the failure.
                InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
                InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
                InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
                InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
                InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
                InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
                InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
                InvoiceHeader.Note1 = txtNote1.Text;
                InvoiceHeader.Note2 = txtNote2.Text;
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex;
                // Marja is overwritten only from typed text when Mozoo is above 1 and nothing is
                // selected in the list.
                if ((int)cbxMozoo.SelectedValue > 1 && cbxMarja.SelectedValue == null)
                {
                    if (cbxMarja.Text != null)
                    {
                        InvoiceHeader.Marja = cbxMarja.Text;
                    }

                }

                // m_Date becomes Date1 in Unix milliseconds using the local offset; the Shamsi
                // check below may replace it.
                var m_Date = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
                var dateOffset = new DateTimeOffset(m_Date);
                long Date1 = dateOffset.ToUnixTimeMilliseconds();
                InvoiceHeader.DateSodoorInvoice = txtDate.Text;
                InvoiceHeader.DateSodoorInvoiceMiladi = m_Date.ToString("yyyy/MM/dd HH:mm:ss");
                InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
                InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                // Date2 is the current time and is sent as Indati2m.
                var dateOffset2 = new DateTimeOffset(DateTime.Now);
                long Date2 = dateOffset2.ToUnixTimeMilliseconds();

                //------------------------
                var dto = DateTimeOffset.FromUnixTimeMilliseconds(Date1);
                // Reading the local time back gives the DateTime that is checked for a Shamsi year
                // and passed to the tax id generator.
                var date_dto = dto.LocalDateTime;
                //در صورتی که تاریخ شمسی باشد باید آن را به میلادی تبدیل کنیم 
                int year = date_dto.Year;
                // A first digit of 1 in the year is taken as Shamsi, for example 1403, and
                // triggers the conversion of both date_dto and the stored Miladi text.
                if (year.ToString().Substring(0, 1) == "1")
                {
                    date_dto = Utilities.ConvertToMiladi(date_dto);
                    InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(m_Date).ToString("yyyy/MM/dd HH:mm:ss");
                }
                // Date1 is recomputed so Indatim matches the date used for the tax id.
                var dateOffset1 = new DateTimeOffset(date_dto);
                Date1 = dateOffset1.ToUnixTimeMilliseconds();
                //-------------------TaxID-------------------
                string taxId = TaxApiService.Instance.TaxIdGenerator
                .GenerateTaxId(InvoiceHeader.IdTaxCompany, Radif, date_dto);
                //---------------فروش-------------------

                if ((int)cbxKindTasvie.SelectedValue == 1)//نقدی تصویه
                {
                    // Cash-only settlement: SumNaghd is SumInvoice minus both tax totals, and
                    // SumNesie is 0.
                    InvoiceHeader.Tasvie = 1;
                    InvoiceHeader.SumNesie = 0;
                    InvoiceHeader.SumNaghd = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat;
                }
                else if ((int)cbxKindTasvie.SelectedValue == 2)//نسیه تصویه
                {
                    // Credit-only settlement: the same amount goes to SumNesie, and SumNaghd is 0.
                    InvoiceHeader.Tasvie = 2;
                    InvoiceHeader.SumNaghd = 0;
                    InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat;
                }
                else //  تسویه نسیه و نقدی
                {
                    // Mixed settlement: the cash part comes from txtMablaghNaghd, which is parsed
                    // without ZeroIfEmpty and throws when empty.
                    InvoiceHeader.Tasvie = 3;
                    InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat - double.Parse(txtMablaghNaghd.Text);
                    // A zero or negative remainder gets both tax totals added back, as traced in
                    // SendForush.
                    InvoiceHeader.SumNesie = InvoiceHeader.SumNesie <= 0 ? InvoiceHeader.SumNesie + InvoiceHeader.SumSaierMaliat + InvoiceHeader.SumMaliat : InvoiceHeader.SumNesie;
                    InvoiceHeader.SumNaghd = double.Parse(txtMablaghNaghd.Text);
                    // A negative or zero cash entry is clamped to 0.
                    InvoiceHeader.SumNaghd = InvoiceHeader.SumNaghd <= 0 ? 0 : InvoiceHeader.SumNaghd;
                }

                // The tax id is kept on the header and sent as Taxid.
                InvoiceHeader.TaxId = taxId;

                // Running total of the floored per-line tax shares.
                double SumMalCom = 0;
                //-------------------------Invoice Body -----------------
                foreach (var item in InvoiceBody)
                {
                    // A zero SumMabBaadTakhfif would make the ratio below divide by zero, so each
                    // line is zeroed and the loop moves on.
                    if (InvoiceHeader.SumMabBaadTakhfif == 0)
                    {
                        item.Naghd = 0;
                        item.SumMaliatAzPardakht = 0;
                        SumMalCom += item.SumMaliatAzPardakht;
                        // continue skips the proration for this item; the result matches the
                        // if/else in SendForush.
                        continue;
                    }
                    // Same proration as SendForush: each line is scaled by SumNaghd /
                    // SumMabBaadTakhfif and floored, so 550,000 at a 0.4 ratio gives 220,000.
                    item.Naghd = Math.Floor(item.SumMablagh * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                    item.SumMaliatAzPardakht = Math.Floor(item.MabMaliat * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                    SumMalCom += item.SumMaliatAzPardakht;
                }
                // The header total equals the sum of the line shares.
                InvoiceHeader.SumMaliatAzPardakht = Math.Floor(SumMalCom);

                // Ten-digit zero-padded code for Inno, for example 45 becomes "0000000045".
                string CodeInvoice = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");


                //------------------------------------
                headerDto = new InvoiceHeaderDto
                {
                    Taxid = taxId,
                    Indatim = Date1,
                    Indati2m = Date2,
                    Inty = InvoiceHeader.Kind,
                    Inno = CodeInvoice,
                    Irtaxid = InvoiceHeader.Marja,
                    Inp = InvoiceHeader.Olgoo,
                    Ins = InvoiceHeader.Mozoo,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,
                    //----------------------------customer
                    Tob = InvoiceHeader.KindCustomer,
                    Bid = InvoiceHeader.NationalCodeCustomer == "" ? null : InvoiceHeader.NationalCodeCustomer,
                    Tinb = InvoiceHeader.CodeEghtesadiCustomer == "" ? null : InvoiceHeader.CodeEghtesadiCustomer,
                    Sbc = InvoiceHeader.CodeShobeCompany == "" ? null : InvoiceHeader.CodeShobeCompany,
                    Bpc = InvoiceHeader.CodePostiCustomer == "" ? null : InvoiceHeader.CodePostiCustomer,
                    Bbc = InvoiceHeader.CodeShobeCustomer == "" ? null : InvoiceHeader.CodeShobeCustomer,
                    Bpn = InvoiceHeader.PassportIdCustomer == "" ? null : InvoiceHeader.PassportIdCustomer,
                    Scln = txtCodeParvaneGomroki.Text == "" ? null : txtCodeParvaneGomroki.Text,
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
            catch (Exception ex)
            {
                // A header failure ends the method before any DTO list is rebuilt.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            // The body step depends on the per-line values written during the header step.
            try
            {
                #region Body

                // Replaces the previous list so repeated sends do not duplicate lines.
                bodyDto = new List<InvoiceBodyDto>();
                //---------------------------


                foreach (var item in InvoiceBody)
                {
                    // Beyond the SendForush mapping, a MizanArz or NerkhArzBaRial of 0 and an
                    // empty NoeArz are sent as null. DiffBuySellArz is always sent, and
                    // MakhazMaliatArz is cast to long?.
                    var body = new InvoiceBodyDto
                    {
                        Sstid = item.KalaIdTax, //--کد کالا در قوانین مالیاتی
                        Sstt = item.KalaName,
                        Am = (decimal)item.Tedad,
                        Mu = item.VahedId.ToString(),
                        Fee = (decimal)item.Mablagh,
                        Cfee = (decimal)item.MizanArz == 0 ? (decimal?)null : (decimal)item.MizanArz,
                        Cut = item.NoeArz == "" ? null : item.NoeArz,
                        Exr = (decimal)item.NerkhArzBaRial == 0 ? (decimal?)null : (decimal)item.NerkhArzBaRial,
                        Prdis = (decimal)item.MabGhablTakhfif,
                        Dis = (decimal)item.MabTakhfif,
                        Adis = (decimal)item.MabBaadTakhfif,
                        Vra = (decimal)item.NerkhMaliat,
                        Vam = (decimal)item.MabMaliat,
                        Odt = item.MozooSaierMaliat,
                        Odr = (decimal)item.NerkhSaierMaliat,
                        Odam = (decimal)item.MabSaierMaliat,
                        Olt = item.MozooSaierVojooh,
                        Olr = (decimal)item.NerkhSaierVojooh,
                        Olam = (decimal)item.MabSaierVojooh,
                        Cop = (decimal)item.Naghd,
                        Vop = (decimal)item.SumMaliatAzPardakht,
                        Bsrn = item.HagholAmalId == "" ? null : item.HagholAmalId,
                        Tsstam = (decimal)item.SumMablagh,
                        Cpr = (decimal)item.DiffBuySellArz,
                        Sovat = (long?)item.MakhazMaliatArz
                    };
                    // Lines are added in InvoiceBody order.
                    bodyDto.Add(body);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A body failure stops the method before payments and sending.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            // The payment mapping is the same as in SendForush.
            try
            {
                #region payment
                // An empty InvoicePay gives an empty Payments list.
                paymentDto = new List<PaymentDto>();
                foreach (var pay in InvoicePay)
                {
                    // Empty payment strings are sent as null.
                    var NumSwich = pay.NumSwich == "" ? null : pay.NumSwich;
                    var NumPazirandePay = pay.NumPazirande == "" ? null : pay.NumPazirande;
                    var NumPayane = pay.NumPayane == "" ? null : pay.NumPayane;
                    var NumPeygiri = pay.NumPeygiri == "" ? null : pay.NumPeygiri;
                    var NumCart = pay.NumKart == "" ? null : pay.NumKart;
                    var NationalCodePay = pay.NationalCode == "" ? null : pay.NationalCode;


                    // The fractional part of SumPay is dropped by the long cast.
                    var payment = new PaymentDto
                    {
                        Iinn = NumSwich,
                        Acn = NumPazirandePay,
                        Trmn = NumPayane,
                        Pmt = pay.KindPardakht,
                        Trn = NumPeygiri,
                        Pcn = NumCart,
                        Pid = NationalCodePay,
                        Pv = (long)pay.SumPay
                    };
                    // Payments keep the order of InvoicePay.
                    paymentDto.Add(payment);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A payment failure ends the method with nothing sent or saved.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            #region ارسال صورتحساب به سامانه
            // Wraps the three parts into the single invoice that is sent.
            lst.Add(new InvoiceDto
            {
                Body = bodyDto,
                Header = headerDto,
                Payments = paymentDto
            });
            #endregion

            #region ارسال صورت حساب به سامانه مودیان

            // Chooses between saving only and sending; either path continues to the local save.
            try
            {
                #region save to database
                // With SaveInvoice set, the API is not called and the previous RefrenceId and UId
                // stay as they were.
                if (SaveInvoice)
                {
                    // The dialog is skipped during automatic batch sending.
                    if (!SendAllAuto)
                    {
                        winMessageDialog win = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        win.ShowDialog();
                    }
                }
                else
                {
                    // The first result supplies Uid and ReferenceNumber; an empty result throws
                    // and is reported by the catch below.
                    var response = TaxApiService.Instance.TaxApis.SendInvoices(lst).Body.Result.First();
                    var uid = response.Uid;
                    var reference = response.ReferenceNumber;
                    // Set before SaveToDatabaseInvoice so the local record can include them.
                    InvoiceHeader.RefrenceId = reference;
                    InvoiceHeader.UId = uid;
                    if (!SendAllAuto)
                    {
                        var win = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        win.ShowDialog();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // After a failed send the method returns without saving locally.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در سامانه مودیان" + Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }
            // Reached only after the send step completes without an exception.
            try
            {
                #region save inv to db
                // Final step; a failure here is reported separately from a send failure.
                SaveToDatabaseInvoice();
                #endregion

            }
            catch (Exception ex)
            {
                // As in SendForush, a send may already have succeeded when this dialog appears.
                var winerror1 = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + ex.Message, "error");
                winerror1.ShowDialog();
                return;
            }

            #endregion
        }
        #endregion
    }
}
