/*
 * Builds a tax invoice from this window's controls and its InvoiceBody and InvoicePay collections,
 * optionally sends it through TaxApiService, and then stores it in the local database. SendTala2
 * and SendKind3 copy the form values into InvoiceHeader, work out the issue and creation dates and
 * a tax id, and fill the shared headerDto, bodyDto and paymentDto fields. When SaveInvoice is set
 * they only show a message; otherwise they send and keep the returned Uid and ReferenceNumber.
 * Both then call SaveToDatabaseInvoice. The remaining handlers resize the window, map function
 * keys to buttons, toggle a cash amount box and list rows whose unit amount has decimals.
 */
using ObtaRex.Models;
using MahApps.Metro.IconPacks;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using ObtaRex.ViewModels;
using System.Runtime.ConstrainedExecution;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Transfer;
using TaxCollectData.Library.Dto.Content;


namespace ObtaRex.AddPages
{
    public partial class AddInvoice : Window
    {
        /// <summary>
        /// Prepares the full header with all totals and one body DTO per InvoiceBody row. It wraps
        /// headerDto and bodyDto in a single InvoiceDto, then sends it or only saves it. Each
        /// conversion stage shows an error dialog and returns when it fails, so a failure at any
        /// point up to the send also skips the local save.
        /// </summary>
        private void SendTala2()
        {

            // Radif is passed to GenerateTaxId below, so the value chosen here decides the tax id.
            long Radif = 0;

            // The using has no braces, so it covers only the if/else and the unit of work is
            // disposed as soon as Radif is read. A new invoice (IDInvoice 0) takes GetMaxRadif. An
            // existing one reuses its stored Radif, so the value passed to GenerateTaxId matches
            // the one it was saved with.
            using (UnitOfWork _unitOfWork = new UnitOfWork(AppSetting.DbName))
                if (IDInvoice == 0)
                    Radif = _unitOfWork.InvoiceRepository.GetMaxRadif();
                else
                    Radif = InvoiceHeader.Radif;

            // This parse sits outside any try block, so text that is not a valid long throws out
            // of the method before anything is built.
            InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
            // Unboxing SelectedValue to int throws if a combo box has no selection (null) or holds
            // a non-int value. None of these casts is caught here.
            InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
            InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
            InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
            InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
            InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
            InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
            InvoiceHeader.Note1 = txtNote1.Text;
            InvoiceHeader.Note2 = txtNote2.Text;
            // Index 0 is stored as 3 and any other index is stored unchanged, e.g. index 2 → 2.
            // The DTO's Insr below sends null for index 0 instead of 3.
            InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex == 0 ? 3 : cbxRuleOfSend.SelectedIndex;

            // Typed text is used as Marja only when Mozoo is above 1 and nothing is picked from
            // the list. In every other case InvoiceHeader.Marja keeps its previous value.
            if ((int)cbxMozoo.SelectedValue > 1 && cbxMarja.SelectedValue == null && cbxMarja.Text != null)
                InvoiceHeader.Marja = cbxMarja.Text;


            // Gregorian date and time parsed from the date box. It feeds the stored text fields,
            // the tax id and the Indatim value.
            DateTime dateSodoorMiladi = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);

            // This is milliseconds since the Unix epoch. It is turned back into a DateTime below
            // only so the year check can run on it.
            long unixDateSodoor = new DateTimeOffset(dateSodoorMiladi).ToUnixTimeMilliseconds();

            // The entered text and its Gregorian form are both kept on the header, so the local
            // record holds the date as typed as well as the converted one.
            InvoiceHeader.DateSodoorInvoice = txtDate.Text;
            InvoiceHeader.DateSodoorInvoiceMiladi = dateSodoorMiladi.ToString("yyyy/MM/dd HH:mm:ss");
            InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
            InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            // The DateTimeOffset constructor applies the local offset, so the creation time
            // becomes UTC-based milliseconds and is sent as Indati2m.
            long DateIjadInvoiceMiladi = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
            // Going through UTC milliseconds and back with LocalDateTime gives the same local wall
            // time, cut to whole milliseconds.
            var DateSodoorInvoiceMiladi = DateTimeOffset.FromUnixTimeMilliseconds(unixDateSodoor).LocalDateTime;
            // A year whose first digit is "1" is run through ConvertToMiladi again. For example,
            // year 1403 is converted and year 2024 is left as is. Both the DateTime used for the
            // tax id and the stored text are replaced.
            if (DateSodoorInvoiceMiladi.Year.ToString().Substring(0, 1) == "1")
            {
                DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(DateSodoorInvoiceMiladi);
                // This converts dateSodoorMiladi, the value before the round trip, so the stored
                // string and the DateTime above come from the same source date.
                InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(dateSodoorMiladi).ToString("yyyy/MM/dd HH:mm:ss");
            }
            // Indatim value in milliseconds, taken after any year conversion so it agrees with the
            // date passed to GenerateTaxId.
            long DateSodoorInvoiceMiladi2 = new DateTimeOffset(DateSodoorInvoiceMiladi).ToUnixTimeMilliseconds();

            // The tax id is derived from the company's IdTaxCompany, the Radif chosen above and
            // the issue date. It is both stored on InvoiceHeader and sent as Taxid.
            string TaxIdSodoorFactor = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(
                InvoiceHeader.IdTaxCompany,
                Radif,
                DateSodoorInvoiceMiladi);

            // Tasvie is set to 1 here whatever cbxKindTasvie shows, and that value is what
            // SaveToDatabaseInvoice stores.
            InvoiceHeader.Tasvie = 1;

            InvoiceHeader.TaxId = TaxIdSodoorFactor;

            // D10 left-pads with zeros to ten digits, e.g. code 123 → "0000000123". The header's
            // numeric Code keeps the unpadded value.
            string Code1 = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");

            // The double-to-decimal casts throw OverflowException for NaN, infinity or values
            // outside decimal's range. That lands in the catch below and stops before any send.
            try
            {
                // headerDto is a field shared with SendKind3 and replaced on each call. Empty
                // strings for branch code, notes and contract id become null. Tax17 goes through
                // ToString and decimal.Parse, both of which use the current culture.
                headerDto = new InvoiceHeaderDto
                {
                    Taxid = TaxIdSodoorFactor,
                    Indatim = DateSodoorInvoiceMiladi2,
                    Indati2m = DateIjadInvoiceMiladi,
                    Inty = InvoiceHeader.Kind,
                    Inno = Code1,
                    Irtaxid = InvoiceHeader.Marja,
                    Inp = InvoiceHeader.Olgoo,
                    Ins = InvoiceHeader.Mozoo,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,
                    Sbc = InvoiceHeader.CodeShobeCompany == "" ? null : InvoiceHeader.CodeShobeCompany,

                    Tprdis = (decimal)InvoiceHeader.SumMabGhablTakhfif,
                    Tdis = (decimal)InvoiceHeader.SumTakhfif,
                    Tadis = (decimal)InvoiceHeader.SumMabBaadTakhfif,
                    Tvam = (decimal)InvoiceHeader.SumMaliat,
                    Todam = (decimal)InvoiceHeader.SumSaierMaliat,
                    Tbill = (decimal)InvoiceHeader.SumInvoice,
                    Tax17 = decimal.Parse(InvoiceHeader.Tax17.ToString()),

                    Insr = cbxRuleOfSend.SelectedIndex==0 ? null : (int?)cbxRuleOfSend.SelectedIndex,
                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text,
                    Bpc = InvoiceHeader.SabtGharardadId == "" ? null : InvoiceHeader.SabtGharardadId
                };
            }
            catch (Exception Error)
            {
                // The dialog text is the fixed message plus the exception text. Returning here
                // skips the body, payment, send and save steps.
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + Error.Message, "error");
                wm.ShowDialog();
                return;
            }



            try
            {
                // Each row appends one InvoiceBodyDto to the bodyDto field. If a row throws, the
                // rows before it have already been appended when the catch returns.
                foreach (var Item in InvoiceBody)
                {
                    // AyarTala of 0 becomes a null Cui and an empty HagholAmalId becomes a null
                    // Bsrn. VahedId is sent as text.
                    InvoiceBodyDto bodyDetail = new InvoiceBodyDto
                    {

                        Sstid = Item.KalaIdTax,
                        Sstt = Item.KalaName,
                        Am = (decimal)Item.Tedad,
                        Mu = Item.VahedId.ToString(),
                        Fee = (decimal)Item.Mablagh,
                        Cui = Item.AyarTala == 0 ? null : (decimal?)Item.AyarTala,

                        Prdis = (decimal)Item.MabGhablTakhfif,

                        Dis = (decimal)Item.MabTakhfif,

                        Adis = (decimal)Item.MabBaadTakhfif,


                        Vra = (decimal)(Item.NerkhMaliat),

                        Vam = (decimal)Item.MabMaliat,
                        Odt = Item.MozooSaierMaliat,
                        Odr = (decimal)Item.NerkhSaierMaliat,

                        Odam = (decimal)Item.MabSaierMaliat,
                        Olt = Item.MozooSaierVojooh,

                        Olr = (decimal)Item.NerkhSaierVojooh,

                        Olam = (decimal)Item.MabSaierVojooh,
                        Consfee = (decimal)Item.OjratSakht,

                        Spro = (decimal)Item.SoodForooshande,
                        Bros = (decimal)Item.HagholAmal,
                        Tcpbs = (decimal)Item.SumOjrat,

                        Bsrn = Item.HagholAmalId == "" ? null : Item.HagholAmalId,

                        Tsstam = (decimal)Item.SumMablagh

                    };
                    bodyDto.Add(bodyDetail);
                }
            }
            catch (Exception Error)
            {
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine + Error.Message, "error");
                wm.ShowDialog();
                return;
            }


            try
            {
                // Builds one PaymentDto per InvoicePay row and appends it to the paymentDto field.
                // Empty strings become null.
                foreach (var item in InvoicePay)
                {
                    // The (long) cast drops any fraction of SumPay, e.g. 1500.75 → 1500.
                    PaymentDto payDetail = new PaymentDto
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
                    paymentDto.Add(payDetail);
                }
            }
            catch (Exception Error)
            {
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + Error.Message, "error");
                wm.ShowDialog();
                return;
            }



            // SendInvoices takes a list, so the single invoice is wrapped in a one-element list.
            List<InvoiceDto> InvoiceList = new List<InvoiceDto>
            {
                new InvoiceDto
                {
                    Header = headerDto,
                    Body = bodyDto,
                }
            };

            try
            {
                // When SaveInvoice is set no network call is made. Only the saved message appears,
                // and even that is suppressed when SendAllAuto is on, so batch runs raise no
                // dialogs on success.
                if (SaveInvoice)
                {
                    if (!SendAllAuto)
                    {
                        winMessageDialog wm = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        wm.ShowDialog();
                    }

                }
                else
                {
                    // First() takes the response for the one invoice sent and throws if Result is
                    // empty; that error is caught below. Uid and ReferenceNumber are written to
                    // InvoiceHeader before SaveToDatabaseInvoice, so they reach the local record.
                    PacketResponse send = TaxApiService.Instance.TaxApis.SendInvoices(InvoiceList).Body.Result.First();
                    string Uid = send.Uid;
                    string ReferenceNumber = send.ReferenceNumber;
                    InvoiceHeader.RefrenceId = ReferenceNumber;
                    InvoiceHeader.UId = Uid;
                    if (!SendAllAuto)
                    {
                        winMessageDialog wm = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        wm.ShowDialog();
                    }

                }
            }
            catch (Exception error)
            {
                // A failed send returns here, so nothing is written to the local database for it.
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در ارسال اطلاعات به سامانه" + Environment.NewLine + error.Message, "error");
                wm.ShowDialog();
                return;
            }
            try
            {
                // This runs after either branch succeeds. If it fails, the dialog is shown but any
                // send already made stays in effect.
                SaveToDatabaseInvoice();
            }
            catch (Exception er)
            {
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + er.Message, "error");
                wm.ShowDialog();
            }

        }


        /// <summary>
        /// Follows the same steps as SendTala2, but the header DTO carries only the tax id, type,
        /// number, Tins, total bill, Insr and notes. No body rows are built here: the InvoiceDto
        /// takes bodyDto as it stands and, unlike SendTala2, also includes Payments.
        /// </summary>
        private void SendKind3()
        {

            long Radif = 0;

            // Same Radif choice as in SendTala2: GetMaxRadif for a new invoice, the stored Radif
            // otherwise.
            using (UnitOfWork _unitOfWork = new UnitOfWork(AppSetting.DbName))
                if (IDInvoice == 0)
                    Radif = _unitOfWork.InvoiceRepository.GetMaxRadif();
                else
                    Radif = InvoiceHeader.Radif;

            InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
            InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
            InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
            InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
            InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
            InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
            InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
            InvoiceHeader.Note1 = txtNote1.Text;
            InvoiceHeader.Note2 = txtNote2.Text;
            // Index 0 is again stored as 3, while Insr below sends null for it.
            InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex == 0 ? 3 : cbxRuleOfSend.SelectedIndex;

            if ((int)cbxMozoo.SelectedValue > 1 && cbxMarja.SelectedValue == null && cbxMarja.Text != null)
                InvoiceHeader.Marja = cbxMarja.Text;


            DateTime dateSodoorMiladi = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);

            long unixDateSodoor = new DateTimeOffset(dateSodoorMiladi).ToUnixTimeMilliseconds();

            InvoiceHeader.DateSodoorInvoice = txtDate.Text;
            InvoiceHeader.DateSodoorInvoiceMiladi = dateSodoorMiladi.ToString("yyyy/MM/dd HH:mm:ss");
            InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
            InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            long DateIjadInvoiceMiladi = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
            // The year conversion below runs on this value exactly as in SendTala2. No dates go
            // into this header DTO, but they still decide the tax id and the stored date fields.
            var DateSodoorInvoiceMiladi = DateTimeOffset.FromUnixTimeMilliseconds(unixDateSodoor).LocalDateTime;
            if (DateSodoorInvoiceMiladi.Year.ToString().Substring(0, 1) == "1")
            {
                DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(DateSodoorInvoiceMiladi);
                InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(dateSodoorMiladi).ToString("yyyy/MM/dd HH:mm:ss");
            }
            long DateSodoorInvoiceMiladi2 = new DateTimeOffset(DateSodoorInvoiceMiladi).ToUnixTimeMilliseconds();

            string TaxIdSodoorFactor = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(
                InvoiceHeader.IdTaxCompany,
                Radif,
                DateSodoorInvoiceMiladi);

            InvoiceHeader.Tasvie = 1;

            InvoiceHeader.TaxId = TaxIdSodoorFactor;

            // Zero-padded to ten digits for Inno, as in SendTala2.
            string Code1 = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text)).ToString("D10");

            try
            {
                // Header conversion errors show a dialog and return before payments are built.
                headerDto = new InvoiceHeaderDto
                {
                    Taxid = TaxIdSodoorFactor,

                    Inty = InvoiceHeader.Kind,
                    Inno = Code1,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,

                    Tbill = (decimal)InvoiceHeader.SumInvoice,

                    Insr = cbxRuleOfSend.SelectedIndex == 0 ? null : (int?)cbxRuleOfSend.SelectedIndex,
                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text,

                };
            }
            catch (Exception Error)
            {
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + Error.Message, "error");
                wm.ShowDialog();
                return;
            }



            


            try
            {
                // Payment rows are converted as in SendTala2, with empty strings as null and
                // SumPay truncated to long.
                foreach (var item in InvoicePay)
                {
                    PaymentDto payDetail = new PaymentDto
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
                    paymentDto.Add(payDetail);
                }
            }
            catch (Exception Error)
            {
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + Error.Message, "error");
                wm.ShowDialog();
                return;
            }



            // This is the only one of the two methods whose InvoiceDto carries Payments.
            List<InvoiceDto> InvoiceList = new List<InvoiceDto>
            {
                new InvoiceDto
                {
                    Header = headerDto,
                    Body = bodyDto,
                    Payments = paymentDto
                }
            };

            try
            {
                if (SaveInvoice)
                {
                    if (!SendAllAuto)
                    {
                        winMessageDialog wm = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        wm.ShowDialog();
                    }

                }
                else
                {
                    // Same send path as SendTala2: the first response's Uid and ReferenceNumber go
                    // onto the header before the local save.
                    PacketResponse send = TaxApiService.Instance.TaxApis.SendInvoices(InvoiceList).Body.Result.First();
                    string Uid = send.Uid;
                    string ReferenceNumber = send.ReferenceNumber;
                    InvoiceHeader.RefrenceId = ReferenceNumber;
                    InvoiceHeader.UId = Uid;
                    if (!SendAllAuto)
                    {
                        winMessageDialog wm = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        wm.ShowDialog();
                    }

                }
            }
            catch (Exception error)
            {
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در ارسال اطلاعات به سامانه" + Environment.NewLine + error.Message, "error");
                wm.ShowDialog();
                return;
            }
            try
            {
                // Any failure here only shows a dialog.
                SaveToDatabaseInvoice();
            }
            catch (Exception er)
            {
                winMessageDialog wm = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + er.Message, "error");
                wm.ShowDialog();
            }

        }

        /// <summary>
        /// Writes InvoiceHeader and the current InvoiceBody and InvoicePay lists through one
        /// UnitOfWork. When editing, the old detail and pay rows are deleted and all rows are
        /// inserted again, so the stored rows always mirror the lists in memory. Status is 3 when
        /// SaveInvoice is set and 0 when the invoice was sent.
        /// </summary>
        private void SaveToDatabaseInvoice()
        {

            using (UnitOfWork _unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                int Status = 0;
                long Radif = 0;
                // For a new invoice Radif is read from GetMaxRadif again here rather than taken
                // from the send method.
                if (IDInvoice == 0)
                {
                    Radif = _unitOfWork.InvoiceRepository.GetMaxRadif();
                }
                else
                {
                    Radif = InvoiceHeader.Radif;
                    // Old rows are deleted and saved before the header update, so removed list
                    // entries do not survive the edit.
                    _unitOfWork.InvoiceDetailRepository.DeleteByIdInvoice(IDInvoice);
                    _unitOfWork.InvoiceDetailRepository.Save();


                    _unitOfWork.InvoicePayRepository.DeleteByIdInvoice(IDInvoice);
                    _unitOfWork.InvoicePayRepository.Save();

                }
                if (SaveInvoice)
                    Status = 3;
                // InvoiceModel is a fresh object built from InvoiceHeader, so any header field not
                // listed here is not stored.
                var InvoiceModel = new InvoiceModel
                {
                    Radif = (int)Radif,
                    CustomerCode = InvoiceHeader.IDCustomer,
                    Code = InvoiceHeader.Code,
                    Marja = InvoiceHeader.Marja,
                    SabtGharardadId = InvoiceHeader.SabtGharardadId,
                    CodeGomrokEzharForooshande = InvoiceHeader.CodeGomrokEzharForooshande,
                    DateSodoorInvoice = InvoiceHeader.DateSodoorInvoice,
                    DateSodoorInvoiceMiladi = InvoiceHeader.DateSodoorInvoiceMiladi,
                    DateIjadInvoice = InvoiceHeader.DateIjadInvoice,
                    DateIjadInvoiceMiladi = InvoiceHeader.DateIjadInvoiceMiladi,
                    Kind = InvoiceHeader.Kind,
                    Olgoo = InvoiceHeader.Olgoo,
                    Mozoo = InvoiceHeader.Mozoo,
                    Tasvie = InvoiceHeader.Tasvie,
                    KindParvaz = InvoiceHeader.KindParvaz,
                    Tax17 = InvoiceHeader.Tax17,
                    CodeParvaneGomroki = InvoiceHeader.CodeParvaneGomroki,
                    ShomareGhabz = InvoiceHeader.ShomareGhabz,
                    SumMabGhablTakhfif = InvoiceHeader.SumMabGhablTakhfif,
                    SumTakhfif = InvoiceHeader.SumTakhfif,
                    SumMabBaadTakhfif = InvoiceHeader.SumMabBaadTakhfif,
                    SumMaliat = InvoiceHeader.SumMaliat,
                    SumSaierMaliat = InvoiceHeader.SumSaierMaliat,
                    SumInvoice = InvoiceHeader.SumInvoice,
                    SumNaghd = InvoiceHeader.SumNaghd,
                    SumNesie = InvoiceHeader.SumNesie,
                    SumMaliatAzPardakht = InvoiceHeader.SumMaliatAzPardakht,
                    KootazhId = InvoiceHeader.KootazhId,
                    KootazhDate = InvoiceHeader.KootazhDate,
                    SumVaznKhales = InvoiceHeader.SumVaznKhales,
                    SumArzeshArzi = InvoiceHeader.SumArzeshArzi,
                    SumArzeshRiali = InvoiceHeader.SumArzeshRiali,
                    ShomareBarname = InvoiceHeader.ShomareBarname,
                    ShomareBarnameMarja = InvoiceHeader.ShomareBarnameMarja,
                    KeshvarMabda = InvoiceHeader.KeshvarMabda,
                    ShahrMabda = InvoiceHeader.ShahrMabda,
                    KeshvarMaghsad = InvoiceHeader.KeshvarMaghsad,
                    ShahrMaghsad = InvoiceHeader.ShahrMaghsad,
                    CodeMeliFrestande = InvoiceHeader.CodeMeliFrestande,
                    CodeMeliGirande = InvoiceHeader.CodeMeliGirande,
                    NoeBarname = InvoiceHeader.NoeBarname,
                    ShomareNavgan = InvoiceHeader.ShomareNavgan,
                    CodeMeliRanande = InvoiceHeader.CodeMeliRanande,
                    KalaBarname = InvoiceHeader.KalaBarname,
                    Status = Status,
                    TaxId = InvoiceHeader.TaxId,
                    RefrenceId = InvoiceHeader.RefrenceId,
                    UId = InvoiceHeader.UId,
                    RuleOfSend = InvoiceHeader.RuleOfSend,
                    Note1 = InvoiceHeader.Note1,
                    Note2 = InvoiceHeader.Note2,
                };
                // Insert for a new invoice. For an edit the ID is set first, so Update targets the
                // existing record.
                if (IDInvoice == 0)
                    _unitOfWork.InvoiceRepository.Insert(InvoiceModel);
                else
                {
                    InvoiceModel.ID = IDInvoice;
                    _unitOfWork.InvoiceRepository.Update(InvoiceModel);
                }
                _unitOfWork.InvoiceRepository.Save();


                // Detail and pay rows read InvoiceModel.ID only after the header's Save call, and
                // the code depends on that order. Each row is saved on its own.
                foreach (var Item in InvoiceBody)
                {
                    var InvoiceDetail = new InvoiceDetailModel
                    {
                        IDInvoice = InvoiceModel.ID,
                        Radif = Item.Radif,
                        IDKala = Item.IDKala,
                        Tedad = Item.Tedad,
                        VaznKhales = Item.VaznKhales,
                        Mablagh = Item.Mablagh,
                        MizanArz = Item.MizanArz,
                        NoeArz = Item.NoeArz,
                        NerkhArzBaRial = Item.NerkhArzBaRial,
                        ArzeshRiali = Item.ArzeshRiali,
                        ArzeshArzi = Item.ArzeshArzi,
                        MabGhablTakhfif = Item.MabGhablTakhfif,
                        MabTakhfif = Item.MabTakhfif,
                        MabBaadTakhfif = Item.MabBaadTakhfif,
                        MabMaliat = Item.MabMaliat,
                        MabSaierMaliat = Item.MabSaierMaliat,
                        MabSaierVojooh = Item.MabSaierVojooh,
                        OjratSakht = Item.OjratSakht,
                        SoodForooshande = Item.SoodForooshande,
                        HagholAmal = Item.HagholAmal,
                        SumOjrat = Item.SumOjrat,
                        Naghd = Item.Naghd,
                        SumMaliatAzPardakht = Item.SumMaliatAzPardakht,
                        HagholAmalId = Item.HagholAmalId,
                        SumMablagh = Item.SumMablagh,
                        DiffBuySellArz = Item.DiffBuySellArz,
                        MakhazMaliatArz = Item.MakhazMaliatArz,
                        NerkhMaliatSoodOjrat = Item.NerkhMaliatSoodOjrat,
                        AyarTala = Item.AyarTala

                    };
                    _unitOfWork.InvoiceDetailRepository.Insert(InvoiceDetail);
                    _unitOfWork.InvoiceDetailRepository.Save();
                }


                // Pay rows are stored with their date and full SumPay, not the truncated value
                // sent in PaymentDto.
                foreach (var Item in InvoicePay)
                {
                    var payModel = new InvoicePayModel
                    {
                        IDInvoice = InvoiceModel.ID,
                        Radif = Item.Radif,
                        NumSwich = Item.NumSwich,
                        NumPazirande = Item.NumPazirande,
                        NumPayane = Item.NumPayane,
                        KindPardakht = Item.KindPardakht,
                        NumPeygiri = Item.NumPeygiri,
                        NumKart = Item.NumKart,
                        NationalCode = Item.NationalCode,
                        DatePay = Item.DatePay,
                        SumPay = Item.SumPay,
                    };

                    _unitOfWork.InvoicePayRepository.Insert(payModel);
                    _unitOfWork.InvoicePayRepository.Save();
                }




            }
        }

        /// <summary>
        /// Switches between the full 1020×750 size and a 250×50 strip. The main window's position
        /// is read first so the strip can be placed against it.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            double spaceRight = App.Current.MainWindow.Left;
            double spaceBottom = App.Current.MainWindow.Top + App.Current.MainWindow.ActualHeight;

            // Restoring: if any edge of the window falls outside the primary screen it is centred.
            // On a 1920×1080 screen that gives Left 960−510 = 450 and Top 540−375 = 165.
            if (minimized)
            {
                icoMinimize.Kind = PackIconMaterialKind.WindowMinimize;
                this.Height = 750;
                this.Width = 1020;


                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;

                double currentLeft = this.Left;
                double currentTop = this.Top;
                double windowWidth = this.Width;
                double windowHeight = this.Height;

                double centerX = screenWidth / 2 - windowWidth / 2;
                double centerY = screenHeight / 2 - windowHeight / 2;

                if (currentLeft < 0 || currentTop < 0 || currentLeft + windowWidth > screenWidth || currentTop + windowHeight > screenHeight)
                {
                    this.Left = centerX;
                    this.Top = centerY;
                }
            }
            else
            {
                icoMinimize.Kind = PackIconMaterialKind.WindowMaximize;
                // If the main window is maximized, the strip goes 10 from the left and 70 above
                // the main window's height. Otherwise it sits at the main window's left edge with
                // its 50-pixel height ending on the main window's bottom edge.
                if (App.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    this.Left = 10;
                    this.Top = App.Current.MainWindow.ActualHeight - 70;
                }
                else
                {
                    this.Left = spaceRight;
                    this.Top = spaceBottom - 50;
                }
   
                this.Height = 50;
                this.Width = 250;
            }
            // The flag flips only after the layout change, so the next click takes the other
            // branch.
            minimized = !minimized;
        }

        /// <summary>
        /// Escape, F4, F5, F11 and F12 call the exit, add detail, add pay, save and send handlers.
        /// A key is acted on and marked handled only when its button is enabled and visible, which
        /// keeps it from reaching the focused control.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (btnExit.IsEnabled && btnExit.Visibility == System.Windows.Visibility.Visible)
                {
                    btnExit_Click(sender, e);
                    e.Handled = true;
                }
            }
            if (e.Key == System.Windows.Input.Key.F4)
            {
                if (btnAddDetail.IsEnabled && btnAddDetail.Visibility == System.Windows.Visibility.Visible)
                {
                    btnAddDetail_Click(sender, e);
                    e.Handled = true;
                }
            }
            if (e.Key == System.Windows.Input.Key.F5)
            {
                if (btnAddPay.IsEnabled && btnAddPay.Visibility == System.Windows.Visibility.Visible)
                {
                    btnAddPay_Click(sender, e);
                    e.Handled = true;
                }
            }
            if (e.Key == System.Windows.Input.Key.F11)
            {
                if (btnSave.IsEnabled && btnSave.Visibility == System.Windows.Visibility.Visible)
                {
                    btnSave_Click(sender, e);
                    e.Handled = true;
                }
            }
            if (e.Key == System.Windows.Input.Key.F12)
            {
                if (btnSend.IsEnabled && btnSend.Visibility == System.Windows.Visibility.Visible)
                {
                    btnSend_Click(sender, e);
                    e.Handled = true;
                }
            }

        }


        private void cbxKindTasvie_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing changes until cbxMozoo reports it is initialized.
            if (cbxMozoo.IsInitialized)
            {
                // The cash amount box is shown only for value 3. A null selection or any other
                // value collapses it.
                if (cbxKindTasvie.SelectedValue != null && (int)cbxKindTasvie.SelectedValue == 3)
                {
                    txtMablaghNaghd.Visibility = Visibility.Visible;
                }
                else
                {
                    txtMablaghNaghd.Visibility = Visibility.Collapsed;
                }


            }
        }

        /// <summary>
        /// Lists, in one warning, the Radif of rows whose Mablagh changes when rounded to 8
        /// decimals and of rows that change when rounded to 1 decimal. For example, 0.123456789 is
        /// in both lists, 12.25 only in the second and 12.5 in neither.
        /// </summary>
        private void btnCheckFeeDecimal_Click(object sender, RoutedEventArgs e)
        {
            var checkFeeDecimal9 = InvoiceBody.Where(item => Math.Round(item.Mablagh,8) != item.Mablagh).ToList();
            var checkFeeDecimal = InvoiceBody.Where(item => Math.Round(item.Mablagh, 1) != item.Mablagh).ToList();
            string Radifs = "";
            string Radifs2 = "";
            string Splited = "";

            foreach (var item in checkFeeDecimal9)
            {
                // Each Radif gets two trailing spaces and rows after the first are preceded by a
                // comma, e.g. rows 3 and 7 give "3  ,7  ".
                Radifs = Radifs + Splited + item.Radif.ToString() +"  ";
                Splited = ",";
            }
            // Splited is cleared so the second list does not start with a comma.
            Splited = "";
            foreach (var item in checkFeeDecimal)
            {
                Radifs2 = Radifs2 + Splited + item.Radif.ToString() + "  ";
                Splited = ",";
            }

            // Each empty list is replaced by a placeholder text so the dialog never shows a blank
            // line.
            Radifs = Radifs == "" ? "-- بدون ردیف --" : Radifs;
            Radifs2 = Radifs2 == "" ? "-- بدون ردیف --" : Radifs2;
            // The dialog is owned by the main window and kept off the taskbar.
            winMessageDialog wm = new winMessageDialog(false, "هشدار", "شماره ردیف های دارای مبلغ واحد با اعشار بالای 8 رقم : " + Environment.NewLine + Radifs + Environment.NewLine + "شماره ردیف های دارای مبلغ واحد اعشاری : " + Environment.NewLine + Radifs2, "warning")
            {
                ShowInTaskbar = false,
                Owner = App.Current.MainWindow
            };
            wm.ShowDialog();
        }
    }
}
