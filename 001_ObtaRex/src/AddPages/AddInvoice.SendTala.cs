/*
 * Builds a tax-system invoice from this window's form controls and its in-memory header, line and
 * payment collections, then either keeps it locally or sends it through TaxApiService, and finally
 * writes it to the local database. Form values are first copied into InvoiceHeader, which also
 * gets the issue and creation dates, a generated tax id, the cash/credit settlement split and each
 * line's cash share. Those values then fill headerDto, one InvoiceBodyDto per line in bodyDto, and
 * one PaymentDto per payment in paymentDto. Each stage runs in its own try block that shows an
 * error dialog and returns, so a later stage runs only if every earlier one succeeded. SaveInvoice
 * and SendAllAuto decide whether the API is called and whether success dialogs appear.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text.Json;
using TaxCollectData.Library.Business;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using static ObtaRex.ViewModels.KalaViewModel;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;
using MahApps.Metro.IconPacks;
using System.Windows.Markup;
using static ObtaRex.ViewModels.InvoiceViewModel;
using System.Windows.Media.Effects;
using System.Management;
using System.Windows.Interop;
using Stimulsoft.Report;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddInvoice.xaml
    /// </summary>
    public partial class AddInvoice : Window
    {
        /// <summary>
        /// Reads the window's controls and fields and leaves its results in InvoiceHeader,
        /// headerDto, bodyDto and paymentDto before SaveToDatabaseInvoice runs.
        /// </summary>
        private void SendTala()
        {
            List<InvoiceDto> Invoices;
            try
            {
                // Radif is the serial passed to the tax id generator, along with the company tax
                // id and the issue date.
                long Radif = 0;

                using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    // A new invoice (IDInvoice 0) takes whatever GetMaxRadif returns from the
                    // repository; an existing invoice reuses its stored Radif, so its regenerated
                    // tax id keeps the same serial.
                    if (IDInvoice == 0)
                    {
                        Radif = unitOfWork.InvoiceRepository.GetMaxRadif();
                    }
                    else
                    {
                        Radif = InvoiceHeader.Radif;
                    }
                }

                // ZeroIfEmpty lets an empty box parse as 0. Non-numeric text throws, and the catch
                // below reports it as a header conversion error.
                InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
                // Unboxing a null SelectedValue to int throws, so every one of these combo boxes
                // must have a selection or the header stage fails.
                InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
                InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
                InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
                InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
                InvoiceHeader.Tax17 = Double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
                InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
                InvoiceHeader.Note1 = txtNote1.Text;
                InvoiceHeader.Note2 = txtNote2.Text;
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex;

                // The reference invoice (Marja, later Irtaxid) is taken from typed text only when
                // Mozoo is above 1 and nothing is picked from the list. Otherwise
                // InvoiceHeader.Marja keeps its earlier value.
                if ((int)cbxMozoo.SelectedValue > 1)
                    if (cbxMarja.SelectedValue == null)
                        if (cbxMarja.Text != null)
                            InvoiceHeader.Marja = cbxMarja.Text;

                // d is the Miladi issue date parsed from the Shamsi text box, and dTime is its
                // Unix time in milliseconds.
                var d = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
                var dateOffset = new DateTimeOffset(d);
                long dTime = dateOffset.ToUnixTimeMilliseconds();
                InvoiceHeader.DateSodoorInvoice = txtDate.Text;
                InvoiceHeader.DateSodoorInvoiceMiladi = d.ToString("yyyy/MM/dd HH:mm:ss");
                InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
                InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

                // Indati2m, the creation time, is always the current moment, not the entered date.
                dateOffset = new DateTimeOffset(DateTime.Now);
                long dIndati2m = dateOffset.ToUnixTimeMilliseconds();
                dateOffset = DateTimeOffset.FromUnixTimeMilliseconds(dTime);

                DateTime sodoorInvoice = dateOffset.LocalDateTime;
                var yearSodoorInvoice = sodoorInvoice.Year;
                // A year whose first digit is "1" (e.g. 1402, unlike 2023) is treated as still
                // Shamsi. Both the DateTime used for Indatim and the tax id, and the stored Miladi
                // text, are run through ConvertToMiladi again.
                if (yearSodoorInvoice.ToString().Substring(0, 1) == "1")
                {
                    sodoorInvoice = Utilities.ConvertToMiladi(sodoorInvoice);
                    InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(d).ToString("yyyy/MM/dd HH:mm:ss");
                }

                // Indatim and the tax id both use sodoorInvoice, after the correction above.
                dateOffset = new DateTimeOffset(sodoorInvoice);
                long dIndatim = dateOffset.ToUnixTimeMilliseconds();
                string MyTaxIdId = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(InvoiceHeader.IdTaxCompany, Radif, sodoorInvoice);

                // The net is SumInvoice minus both taxes. Settlement type 1 puts all of it in
                // cash, type 2 all on credit, and any other value splits it using the amount typed
                // in txtMablaghNaghd.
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
                    // txtMablaghNaghd is parsed without ZeroIfEmpty, so an empty box throws here.
                    // If the remainder is zero or below, the taxes are added back: net 1,000,
                    // taxes 100, cash 1,000 gives 0, so SumNesie becomes 100.
                    InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat - InvoiceHeader.SumMaliat - double.Parse(txtMablaghNaghd.Text);
                    InvoiceHeader.SumNesie = InvoiceHeader.SumNesie <= 0 ? InvoiceHeader.SumNesie + InvoiceHeader.SumSaierMaliat + InvoiceHeader.SumMaliat : InvoiceHeader.SumNesie;
                    InvoiceHeader.SumNaghd = double.Parse(txtMablaghNaghd.Text);
                    // A cash amount of zero or below is stored as 0.
                    InvoiceHeader.SumNaghd = InvoiceHeader.SumNaghd <= 0 ? 0 : InvoiceHeader.SumNaghd;
                }

                InvoiceHeader.TaxId = MyTaxIdId;

                double sumMaliatAzPardakht = 0;
                foreach (var item in InvoiceBody)
                {
                    item.Naghd = Math.Floor(item.SumMablagh * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                    item.SumMaliatAzPardakht = Math.Floor(item.MabMaliat * InvoiceHeader.SumNaghd / InvoiceHeader.SumMabBaadTakhfif);
                    sumMaliatAzPardakht += item.SumMaliatAzPardakht;
                }

                // The header total is the sum of the already floored per-line tax shares, so it
                // can be smaller than flooring the overall ratio.
                InvoiceHeader.SumMaliatAzPardakht = Math.Floor(sumMaliatAzPardakht);
                // Inno is the invoice code padded to ten digits, e.g. 123 becomes "0000000123".
                string Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");

                // Empty strings become null for optional fields. Insr is null when the first send
                // rule (index 0) is selected, and Tax17 reaches decimal through its string form.
                headerDto = new InvoiceHeaderDto()
                {
                    Taxid = MyTaxIdId,
                    Indatim = dIndatim,
                    Indati2m = dIndati2m,
                    Inty = InvoiceHeader.Kind,
                    Inno = Code,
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
                    Insr = cbxRuleOfSend.SelectedIndex == 0 ? null : (int?)cbxRuleOfSend.SelectedIndex,
                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text,
                };
            }
            catch (Exception ex)
            {
                // Returning here means no body, payment, send or database step runs for this call.
                winMessageDialog winmsg = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + ex.Message, "error");
                winmsg.ShowDialog();
                return;
            }

            try
            {
                // One body DTO per line. A zero currency amount, exchange rate or AyarTala is sent
                // as null rather than 0.
                foreach (var item in InvoiceBody)
                {
                    InvoiceBodyDto Body = new InvoiceBodyDto()
                    {
                        Sstid = item.KalaIdTax,
                        Sstt = item.KalaName,
                        Am = (decimal)item.Tedad,
                        Mu = item.VahedId.ToString(),
                        Fee = (decimal)item.Mablagh,
                        Cfee = (decimal)item.MizanArz == 0 ? null : (decimal?)item.MizanArz,
                        Cut = item.NoeArz == "" ? null : item.NoeArz,
                        Exr = (decimal)item.NerkhArzBaRial == 0 ? null : (decimal?)item.NerkhArzBaRial,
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
                        Consfee = (decimal)item.OjratSakht,
                        Spro = (decimal)item.SoodForooshande,
                        Bros = (decimal)item.HagholAmal,
                        Tcpbs = (decimal)item.SumOjrat,
                        Cop = (decimal)item.Naghd,
                        Vop = (decimal)item.SumMaliatAzPardakht,
                        Bsrn = item.HagholAmalId == "" ? null : item.HagholAmalId,
                        Tsstam = (decimal)item.SumMablagh,
                        Cui = item.AyarTala == 0 ? null : (decimal?)item.AyarTala,
                    };

                    // This method only appends to bodyDto; it does not clear it first.
                    bodyDto.Add(Body);
                }
            }
            catch (Exception ex)
            {
                winMessageDialog winmsg = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine + ex.Message, "error");
                winmsg.ShowDialog();
                return;
            }

            try
            {
                // One PaymentDto per payment row. Empty strings become null, and casting SumPay to
                // long drops any fractional part.
                foreach (var item in InvoicePay)
                {
                    PaymentDto Pay = new PaymentDto()
                    {
                        Iinn = item.NumSwich == "" ? null : item.NumSwich,
                        Acn = item.NumPazirande == "" ? null : item.NumPazirande,
                        Trmn = item.NumPayane == "" ? null : item.NumPayane,
                        Pmt = item.KindPardakht,
                        Trn = item.NumPeygiri == "" ? null : item.NumPeygiri,
                        Pcn = item.NumKart == "" ? null : item.NumKart,
                        Pid = item.NationalCode == "" ? null : item.NationalCode,
                        Pv = (long)item.SumPay
                    };

                    paymentDto.Add(Pay);
                }
            }
            catch (Exception ex)
            {
                winMessageDialog winmsg = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + ex.Message, "error");
                winmsg.ShowDialog();
                return;
            }

            // The API call takes a list, but here it always holds a single invoice built from the
            // three DTO sets.
            Invoices = new List<InvoiceDto>
            {
                new InvoiceDto
                {
                    Body = bodyDto,
                    Header = headerDto,
                    Payments = paymentDto
                }
            };

            try
            {
                // With SaveInvoice set, nothing is sent and control falls through to the database
                // save. SendAllAuto suppresses the success dialogs.
                if (SaveInvoice)
                {
                    if (!SendAllAuto)
                    {
                        winMessageDialog winmsg = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        winmsg.ShowDialog();
                    }
                }
                else
                {
                    // Only the first result in the response is read. Its Uid and ReferenceNumber
                    // are put on InvoiceHeader before SaveToDatabaseInvoice runs.
                    var packetResponse = TaxApiService.Instance.TaxApis.SendInvoices(Invoices, null).Body.Result.First();
                    string UId = packetResponse.Uid;
                    string ReferenceNumber = packetResponse.ReferenceNumber;

                    InvoiceHeader.RefrenceId = ReferenceNumber;
                    InvoiceHeader.UId = UId;

                    if (!SendAllAuto)
                    {
                        winMessageDialog winmsg = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        winmsg.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any send failure, including an empty result where First throws, returns before
                // the database save.
                winMessageDialog winmsg = new winMessageDialog(false, "خطا", "خطا در سامانه مودیان" + Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + ex.Message, "error");
                winmsg.ShowDialog();
                return;
            }

            try
            {
                // Reached after a local-only save or a successful send. Being the last step, a
                // failure here only shows a dialog; any values already set on InvoiceHeader stay
                // in memory.
                SaveToDatabaseInvoice();
            }
            catch (Exception ex)
            {
                winMessageDialog winmsg = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + ex.Message, "error");
                winmsg.ShowDialog();
            }
        }
    }
}
