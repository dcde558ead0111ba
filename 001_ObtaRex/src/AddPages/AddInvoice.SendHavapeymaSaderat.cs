/*
 * Builds a single tax invoice from the window's controls and the shared InvoiceHeader, InvoiceBody
 * and InvoicePay data, then either keeps it local or sends it through TaxApiService. Two nearly
 * parallel methods exist: the first builds header, body and payment DTOs, and the second adds
 * customs, contract, weight and currency fields and fills no payments of its own. Each method
 * picks the invoice serial, converts dates to Unix timestamps, generates a tax id, and fills the
 * headerDto, bodyDto and paymentDto fields. If SaveInvoice is set nothing is sent; otherwise the
 * first packet response's Uid and reference number are written back to InvoiceHeader.
 * SaveToDatabaseInvoice runs last and is reached only if no earlier step returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObtaRex.Models;
using TaxCollectData.Library.Dto.Content;
using ObtaRex.ViewModels;
using MaterialDesignThemes.Wpf;
using TaxCollectData.Library.Validation;
using System.ComponentModel.Design;
using TaxCollectData.Library;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Transfer;
using System.Windows.Markup;
using TaxCollectData.Library.Dto.Request;
using TaxCollectData.Library.Dto.Respone;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddInvoice.xaml
    /// </summary>
    public partial class AddInvoice : Window
    {
        //-------------------------------------------منطق ارسال صورتحساب هاوا
        private void SendHavapeyma()
        {
            //-----------دریافت شماره صورت حساب-----------------
            long no = 0;
            // An IDInvoice of 0 marks an unsaved invoice, which takes the next serial after the
            // largest stored Radif (57 gives 58). A saved invoice reuses its own Radif, so
            // resending it feeds the same serial into GenerateTaxId.
            if(IDInvoice == 0)
            {
                using var db = new UnitOfWork(AppSetting.DbName);
                 no = db.InvoiceRepository.GetMaxRadif()+ 1;
            }
            else
            {
                no = InvoiceHeader.Radif ;
            }
            //--------------تجمیع صورت حساب-----------------
            InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
            // These unboxing casts need a selected value in each combo box; a null SelectedValue
            // throws here, outside any try block, so the exception leaves the method before any
            // dialog is shown.
            InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
            InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
            InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
            InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
            InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
            InvoiceHeader.CodeGomrokEzharForooshande = txtCodeGomrokEzharForooshande.Text;
            InvoiceHeader.Note1 = txtNote1.Text;
            InvoiceHeader.Note2 = txtNote2.Text;
            if (cbxRuleOfSend.SelectedIndex != null)
            {
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex;
            }
            // The typed text of cbxMarja is copied only when Mozoo is above 1 and no list item is
            // selected. Otherwise InvoiceHeader.Marja keeps whatever value it already had, and
            // that value becomes Irtaxid in the header.
            if ((int)cbxMozoo.SelectedValue > 1 && cbxMarja.SelectedValue == null && cbxMarja.Text != null)
            {
                InvoiceHeader.Marja = cbxMarja.Text;
            }
            //تاریخ صورتحساب
            DateTime DateSodoor2;
            // The date box text is converted once here and reused for the stored Gregorian text
            // and for the timestamp. Substring(0, 10) keeps only the first ten characters as the
            // stored issue date and throws on shorter text.
            DateSodoor2 = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
            InvoiceHeader.DateSodoorInvoice = txtDate.Text.Substring(0, 10);
            InvoiceHeader.DateSodoorInvoiceMiladi = DateSodoor2.ToString("yyyy/MM/dd HH:mm:ss");
            // new DateTimeOffset on a non-UTC DateTime applies the machine's local offset, so the
            // timestamp is the local time shifted to UTC milliseconds.
            long millisecondsTimestamp1 = new DateTimeOffset(DateSodoor2).ToUnixTimeMilliseconds();
            //تاریخ ایجاد
            InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
            InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            // The creation timestamp, sent as Indati2m, comes from the clock at send time and not
            // from the form.
            long indati2mMilliseconds = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
            //تاریخ صورت حساب
            //تبدیل تاریخ به تاریخ دد
            DateTime dateDateSodoor = DateTimeOffset.FromUnixTimeMilliseconds(millisecondsTimestamp1).LocalDateTime;
            // The issue date is rebuilt from the timestamp as a local time and then tested on the
            // first digit of its year. A year such as 1402 starts with 1 and is passed through
            // ConvertToMiladi, and the stored Gregorian text is recomputed from DateSodoor2 the
            // same way. A year such as 2024 is used unchanged.
            if (dateDateSodoor.Year.ToString().Substring(0, 1) == "1")
            {
                dateDateSodoor = Utilities.ConvertToMiladi(dateDateSodoor);
                InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(DateSodoor2).ToString("yyyy/MM/dd HH:mm:ss");
            }
            // Indatim is taken after that check so the header timestamp and the tax id both use
            // the possibly converted date. The tax id is then generated from the company's tax id
            // field, the serial chosen above and that date.
            long indatimMilliseconds = new DateTimeOffset(dateDateSodoor).ToUnixTimeMilliseconds();
            //تولید شماره یکتا 
            string TaxId = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(InvoiceHeader.IdTaxCompany, no, dateDateSodoor);
            // Tasvie is fixed at 1 and the header's SumMaliatAzPardakht is reset to 0 before the
            // DTO is built.
            InvoiceHeader.Tasvie = 1;
            InvoiceHeader.TaxId = TaxId;
            //-------گرد کردن عدد کل مالیات اسناد مکرر
            InvoiceHeader.SumMaliatAzPardakht = 0;
            //-----------ساخت سرآمد صورت حساب-----------------
            string LNo = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");
            // LNo pads the invoice code to ten digits, so 123 becomes "0000000123". Both parses of
            // txtCode run outside this try, so a non-numeric code throws before any dialog
            // appears.
            try
            {
                // Optional text fields are sent as null instead of empty strings. Insr is null for
                // combo index 0 and the index number otherwise. Tvam and Tbill come straight from
                // the header totals, which are not recomputed here.
                headerDto = new InvoiceHeaderDto
                {
                    Taxid = TaxId,
                    Indatim = indatimMilliseconds,
                    Indati2m = indati2mMilliseconds,

                    Inty = InvoiceHeader.Kind,
                    Inno = LNo,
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
                    Ft = InvoiceHeader.KindParvaz,
                    Bpn = InvoiceHeader.PassportIdCustomer == "" ? null : InvoiceHeader.PassportIdCustomer,
                    Tinc = InvoiceHeader.CodeEghtesadiAzhans == "" ? null : InvoiceHeader.CodeEghtesadiAzhans,
                    Tvam = (decimal)(InvoiceHeader.SumMaliat),
                    Tbill = (decimal)InvoiceHeader.SumInvoice,
                    Tax17 = decimal.Parse(InvoiceHeader.Tax17.ToString()),
                    Insr = cbxRuleOfSend.SelectedIndex==0 ?null: cbxRuleOfSend.SelectedIndex,

                    Nti1 = txtNote1.Text=="" ? null: txtNote1.Text ,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text ,
                };
            }
            catch(Exception ex)
            {
                // A failure while building the header stops the method, so nothing is sent and
                // nothing is written to the database.
                winMessageDialog win1 = new(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب"+ Environment.NewLine + ex.Message, "error");
                win1.ShowDialog();
                return;
            }
            //---------------- ساخت بدنه صورت حساب-------------
            try
            {
                // Each grid row becomes one InvoiceBodyDto that is appended to the bodyDto field;
                // the list is not cleared here.
                foreach (InvoiceDetailViewModel item in this.InvoiceBody)
                {
                    // Double amounts are cast to decimal. Currency fee and exchange rate of
                    // exactly 0, and an empty currency type or right id, are sent as null, so a
                    // zero means the field is absent.
                    var x = new InvoiceBodyDto
                    {
                        Sstid = item.KalaIdTax,
                        Sstt = item.KalaName,
                        Am = (decimal)item.Tedad,
                        Mu = item.VahedId.ToString(),
                        //در محاسبه مالیات بر ارزش افزوده باید از عدد ارائه شده استفاده شود
                        Fee = (decimal)item.Mablagh,
                        Cfee = (decimal)item.MizanArz == 0? null : (decimal)item.MizanArz,
                        Cut = item.NoeArz == "" ? null : item.NoeArz,
                        Exr = (decimal)item.NerkhArzBaRial == 0 ? null : (decimal)item.NerkhArzBaRial,
                        Bsrn = item.HagholAmalId=="" ? null: item.HagholAmalId,
                        Tsstam = (decimal)item.SumMablagh,

                    };
                    bodyDto.Add(x);
                }
            }
            catch(Exception ex)
            {
                winMessageDialog win2 = new(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب"+Environment.NewLine + ex.Message, "error");
                win2.ShowDialog();
                return;
            }
            //------آماده کردن اطلاعات پرداخت تراکنش
            try
            {
                // One PaymentDto is built per payment row; an empty InvoicePay collection leaves
                // paymentDto as it was.
                foreach (InvoicePayViewModel item in this.InvoicePay)
                {
                    // The cast to long drops the fraction of the paid sum, so 1500.9 is sent as
                    // 1500.
                    var x = new PaymentDto
                    {
                        Iinn = item.NumSwich == "" ? null : item.NumSwich,
                        Acn = item.NumPazirande == "" ? null : item.NumPazirande,
                        Trmn = item.NumPayane == "" ? null : item.NumPayane,
                        Pmt = item.KindPardakht,
                        Trn = item.NumPeygiri == "" ? null : item.NumPeygiri,
                        Pcn = item.NumKart == "" ? null : item.NumKart,
                        Pid = item.NationalCode == "" ? null : item.NationalCode,
                        Pv = (long)(item.SumPay),
                    };

                    paymentDto.Add(x);
                }
            }
            catch(Exception ex)
            {
                winMessageDialog win3 = new(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine +ex.Message, "error");
                win3.ShowDialog();
                return;
            }
            
            // The request carries exactly one InvoiceDto made from the three fields just filled.
            var i1 = new List<InvoiceDto>
            {
                new InvoiceDto
                {
                    Body = this.bodyDto,
                    Header = this.headerDto,
                    Payments = paymentDto,
                }
            };
            //--------------------------------ارسال به سامانه مودیان
            try
            {
                // With SaveInvoice set, the API is never called and the success dialog only
                // reports a local save. Setting SendAllAuto suppresses that dialog, and the other
                // success dialog, but not the error dialogs.
                if (SaveInvoice)
                {
                    if (SendAllAuto == false)
                    {
                        winMessageDialog w = new(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        w.ShowDialog();
                    }
                }
                else
                {
                    // Only the first PacketResponse is read. An empty result makes First throw,
                    // and any API failure lands in the catch below.
                    PacketResponse s = TaxApiService.Instance.TaxApis.SendInvoices(i1).Body.Result.First();
                    var ui = s.Uid;
                    var refrancenumber = s.ReferenceNumber;
                    // Uid and reference number are stored on the header before
                    // SaveToDatabaseInvoice runs, so the database write keeps the server's
                    // identifiers.
                    InvoiceHeader.RefrenceId = refrancenumber;
                    InvoiceHeader.UId = ui;
                    if (SendAllAuto == false)
                    {
                        winMessageDialog w = new(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا کارپوشه خود را بررسی و از صحت اطلاعات اطمینان حاصل نمایید", "success");
                        w.ShowDialog();
                    }

                }
                
            }
            catch(Exception ex)
                {
                    // A send failure returns here, so SaveToDatabaseInvoice is skipped and
                    // InvoiceHeader keeps the fields already assigned above, including the new
                    // TaxId.
                    winMessageDialog win = new(false, "خطا", "خطا در سامانه مودیان" + Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + ex.Message, "error");
                    win.ShowDialog();
                    return;
                }
                //-------------ثبت در دیتابیس

            try
            {

                // Both the save-only path and a successful send reach this call.
                SaveToDatabaseInvoice();
            }
            catch(Exception ex)
            {
                // A database failure only shows a dialog. An invoice already accepted by the API
                // stays sent while its local record may be missing.
                winMessageDialog win = new(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }

        //----------------------------------------منطق صورتحساب صادرات
        private void SendSaderat()
        {
            //-----------دریافت شماره صورت حساب-----------------
            long no = 0;
            // The serial is chosen by the same rule as the first method: the largest stored Radif
            // plus 1 for a new invoice, the existing Radif otherwise.
            if (IDInvoice == 0)
            {
                using var db = new UnitOfWork(AppSetting.DbName);
                no = db.InvoiceRepository.GetMaxRadif()+1;
            }
            else
            {
                no = InvoiceHeader.Radif;
            }
            //--------------تجمیع صورت حساب-----------------
            InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
            // The combo boxes must have selections here too, since these unboxing casts throw on
            // null outside any try block.
            InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
            InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
            InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
            InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
            InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
            // SabtGharardadId is read only in this method and becomes Crn in the header, or null
            // when empty.
            InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
            InvoiceHeader.CodeGomrokEzharForooshande = txtCodeGomrokEzharForooshande.Text;
            InvoiceHeader.Note1 = txtNote1.Text;
            InvoiceHeader.Note2 = txtNote2.Text;
            if (cbxRuleOfSend.SelectedIndex != null)
            {
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex;
            }
            if ((int)cbxMozoo.SelectedValue > 1 && cbxMarja.SelectedValue == null && cbxMarja.Text != null)
            {
                InvoiceHeader.Marja = cbxMarja.Text;
            }
            //تاریخ صورتحساب
            DateTime DateSodoor2;
            // Date handling matches the first method: parse the box, keep the first ten
            // characters, and build Indatim and Indati2m as local times converted to UTC
            // milliseconds.
            DateSodoor2 = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
            InvoiceHeader.DateSodoorInvoice = txtDate.Text.Substring(0, 10);
            InvoiceHeader.DateSodoorInvoiceMiladi = DateSodoor2.ToString("yyyy/MM/dd HH:mm:ss");
            long millisecondsTimestamp1 = new DateTimeOffset(DateSodoor2).ToUnixTimeMilliseconds();
            //تاریخ ایجاد
            InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
            InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            long indati2mMilliseconds = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
            //تاریخ صورت حساب
            //تبدیل تاریخ به تاریخ دد
            DateTime dateDateSodoor = DateTimeOffset.FromUnixTimeMilliseconds(millisecondsTimestamp1).LocalDateTime;
            // A year whose first digit is 1 goes through ConvertToMiladi before the tax id and
            // Indatim are produced.
            if (dateDateSodoor.Year.ToString().Substring(0, 1) == "1")
            {
                dateDateSodoor = Utilities.ConvertToMiladi(dateDateSodoor);
                InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(DateSodoor2).ToString("yyyy/MM/dd HH:mm:ss");
            }
            long indatimMilliseconds = new DateTimeOffset(dateDateSodoor).ToUnixTimeMilliseconds();
            // The tax id takes the company tax id field, the serial and the possibly converted
            // date.
            string TaxId = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(InvoiceHeader.IdTaxCompany, no, dateDateSodoor);
            InvoiceHeader.Tasvie = 1;
            InvoiceHeader.TaxId = TaxId;
            //-------گرد کردن عدد کل مالیات اسناد مکرر
            InvoiceHeader.SumMaliatAzPardakht = 0;
            //-----------ساخت سرآمد صورت حساب-----------------
            string LNo = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");
            // kootazhDate stays 0 when its box is empty, and 0 is later sent as a null Cdcd.
            long kootazhDate = 0;
            if (txtKootazhDate.Text != "")
            {
                var MDATe = Utilities.ConvertToMiladiWithTimeText(txtKootazhDate.Text);
                // The same first-digit test as the issue date sends a year like 1402 through
                // ConvertToMiladi.
                if (MDATe.Year.ToString().Substring(0, 1) == "1")
                {
                    MDATe = Utilities.ConvertToMiladi(MDATe);
                }
                // Marking the parsed value as UTC keeps the local offset out of the count, so
                // midnight of a date maps to a whole number of days.
                kootazhDate = new DateTimeOffset(DateTime.SpecifyKind(MDATe, DateTimeKind.Utc)).ToUnixTimeSeconds();
                // The seconds are divided into days; for example 1704067200 seconds gives 19723
                // days. The division is done on longs, so it truncates.
                kootazhDate = kootazhDate / 86400;
            }
            // The raw text of both customs boxes is stored on the header; only the DTO gets the
            // day count.
            InvoiceHeader.KootazhDate = txtKootazhDate.Text;
            InvoiceHeader.KootazhId = txtKootazhId.Text;
            InvoiceHeader.CodeGomrokEzharForooshande = txtCodeGomrokEzharForooshande.Text;
            InvoiceHeader.CodeParvaneGomroki = txtCodeParvaneGomroki.Text;
            try
            {
                // Customs license, customs code, declaration number and date, and contract id are
                // sent as null when blank. Net weight is rounded to 8 places before conversion, so
                // 12.123456789 becomes 12.12345679. Currency value is rounded to 4 places, and
                // rial value, total tax and other-tax totals are cast directly.
                headerDto = new InvoiceHeaderDto
                {
                    Taxid = TaxId,
                    Indatim = indatimMilliseconds,
                    Indati2m = indati2mMilliseconds,

                    Inty = InvoiceHeader.Kind,
                    Inno = LNo,
                    Irtaxid = InvoiceHeader.Marja,
                    Inp = InvoiceHeader.Olgoo,
                    Ins = InvoiceHeader.Mozoo,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,

                    Sbc = InvoiceHeader.CodeShobeCompany == "" ? null : InvoiceHeader.CodeShobeCompany,
                    Scln = txtCodeParvaneGomroki.Text == "" ? null : txtCodeParvaneGomroki.Text,
                    Scc = InvoiceHeader.CodeGomrokEzharForooshande == "" ? null : InvoiceHeader.CodeGomrokEzharForooshande,
                    Cdcn = txtKootazhId.Text == "" ? null : txtKootazhId.Text,
                    Cdcd = kootazhDate == 0 ? null : (int)kootazhDate,
                    Crn = InvoiceHeader.SabtGharardadId == "" ? null : InvoiceHeader.SabtGharardadId,
                    Tvam = (decimal)(InvoiceHeader.SumMaliat),
                    Todam = (decimal)(InvoiceHeader.SumSaierMaliat),
                    Tbill = (decimal)InvoiceHeader.SumInvoice,
                    //تغییر گرد کردن تعداد اعشار
                    Tonw = Convert.ToDecimal(Math.Round(InvoiceHeader.SumVaznKhales,8)),
                    Torv = (decimal)InvoiceHeader.SumArzeshRiali ,
                    Tocv = Convert.ToDecimal(Math.Round(InvoiceHeader.SumArzeshArzi, 4)),
                    Insr = cbxRuleOfSend.SelectedIndex == 0 ? null : cbxRuleOfSend.SelectedIndex,

                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text,

                };
            }
            catch(Exception ex)
            {
                winMessageDialog win1 = new(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + ex.Message, "error");
                win1.ShowDialog();
                return;
            }
            //---------------- ساخت بدنه صورت حساب-------------
            try
            {
                // Rows are appended to bodyDto exactly as in the first method, with more fields
                // per row.
                foreach (InvoiceDetailViewModel item in this.InvoiceBody)
                {
                    // Currency fee and currency value are rounded to 4 places. Net weight, rial
                    // value and currency value of exactly 0 become null, while tax rates,
                    // other-tax amounts, cash and the row total are cast to decimal even when 0.
                    var x = new InvoiceBodyDto
                    {
                        Sstid = item.KalaIdTax,
                        Sstt = item.KalaName,
                        Am = (decimal)item.Tedad,
                        Mu = item.VahedId.ToString(),
                        //در محاسبه مالیات بر ارزش افزوده باید از عدد ارائه شده استفاده شود
                        Fee = (decimal)item.Mablagh,
                        //تغییر گرد کردن تعداد اعشار
                        Nw = (decimal)item.VaznKhales == 0 ? null : (decimal)item.VaznKhales,
                        Cfee = (decimal)item.MizanArz == 0 ? null : Convert.ToDecimal(Math.Round(item.MizanArz, 4)),
                        Cut = item.NoeArz == "" ? null : item.NoeArz,
                        Exr = (decimal)item.NerkhArzBaRial == 0 ? null : (decimal)item.NerkhArzBaRial,
                        Ssrv = (decimal)item.ArzeshRiali == 0 ? null : (decimal)item.ArzeshRiali,
                        //تغییر گرد کردن تعداد اعشار
                        Sscv = (decimal)item.ArzeshArzi == 0 ? null : Convert.ToDecimal(Math.Round(item.ArzeshArzi, 4)) ,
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
                    };
                    bodyDto.Add(x);
                }
            }
            catch(Exception ex)
            {
                winMessageDialog win2 = new(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine + ex.Message, "error");
                win2.ShowDialog();
                return;
            }

            // This method builds no payments, so the request carries whatever paymentDto already
            // holds.
            var i1 = new List<InvoiceDto>
            {
                new InvoiceDto
                {
                    Body = this.bodyDto,
                    Header = this.headerDto,
                    Payments = paymentDto,
                }
            };
            //--------------------------------ارسال به سامانه مودیان
            try
            {
                // With SaveInvoice set, nothing is sent. The success dialog appears only when
                // SendAllAuto is false.
                if (SaveInvoice)
                {
                    if (SendAllAuto==false)
                    {
                        winMessageDialog w = new(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        w.ShowDialog();
                    }
                }
                else
                {
                    // The first packet response supplies Uid and ReferenceNumber; an empty result
                    // throws into the catch below.
                    PacketResponse s = TaxApiService.Instance.TaxApis.SendInvoices(i1).Body.Result.First();
                    var ui = s.Uid;
                    var refrancenumber = s.ReferenceNumber;
                    InvoiceHeader.RefrenceId = refrancenumber;
                    InvoiceHeader.UId = ui;
                    if (SendAllAuto == false)
                    {
                        winMessageDialog w = new(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        w.ShowDialog();
                    }

                }
               
            }
            catch(Exception ex)
            {
                // After a send failure the method returns before the database write.
                winMessageDialog win = new(false, "خطا", "خطا در سامانه مودیان" + Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
                return;
            }
            //-------------ثبت در دیتابیس

            try
            {

                // Reached after a local-only save or a successful send.
                SaveToDatabaseInvoice();
            }
            catch(Exception ex)
            {
                // A database failure only shows a dialog; an invoice already sent is not
                // withdrawn.
                winMessageDialog win = new(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }
    }
}
