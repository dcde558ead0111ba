/*
 * Builds tax-service invoice DTOs from the AddInvoice form's controls and its InvoiceBody,
 * InvoicePay and BarnameKala collections, then either only keeps the invoice or submits it, and
 * finally writes it to the local database. SendBarname handles the waybill variant, with shipping
 * goods, weight, route, settlement split and prepaid-tax shares. SendForushKind2 sends a reduced
 * header with settlement fixed to 1. Both run the same steps in order: read the Radif, copy
 * control values onto InvoiceHeader, derive the timestamps and tax id, fill the class fields
 * headerDto, bodyDto and paymentDto, send or skip depending on SaveInvoice, then call
 * SaveToDatabaseInvoice. An exception in a guarded step shows an error dialog and returns, so the
 * later steps, including the database save, do not run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ObtaRex.Models;
using ObtaRex.ViewModels;
using Newtonsoft.Json;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;
using Telerik.Windows.Controls;

namespace ObtaRex.AddPages
{
    public partial class AddInvoice
    {
        //-------------------------------------------------------------------------
        //--------------------------Get Data For Send In Barname-------------------
        //-------------------------------------------------------------------------

        private void SendBarname()
        {

            long Radif = 0;

            try
            {
                
                Radif = 0;

                using (var db = new UnitOfWork(AppSetting.DbName))
                {
                    // Radif is the row number given to GenerateTaxId below. A new invoice
                    // (IDInvoice 0) takes the repository's maximum Radif, and an invoice being
                    // edited keeps its stored one.
                    if (IDInvoice == 0)
                        Radif = db.InvoiceRepository.GetMaxRadif();
                    else
                        Radif = InvoiceHeader.Radif;
                }
                

                // ZeroIfEmpty turns an empty code box into 0 before parsing. The int casts on
                // SelectedValue throw when a combo has no selection, and that exception lands in
                // the header catch with its error dialog.
                InvoiceHeader.Code = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
                InvoiceHeader.Kind = (int)cbxKind.SelectedValue;
                InvoiceHeader.Olgoo = (int)cbxOlgoo.SelectedValue;
                InvoiceHeader.Mozoo = (int)cbxMozoo.SelectedValue;
                InvoiceHeader.KindParvaz = (int)cbxKindParvaz.SelectedValue;
                InvoiceHeader.Tax17 = double.Parse(Utilities.ZeroIfEmpty(txtTax17.Text));
                InvoiceHeader.SabtGharardadId = txtSabtGharardadId.Text;
                InvoiceHeader.Note1 = txtNote1.Text;
                InvoiceHeader.Note2 = txtNote2.Text;
                // RuleOfSend stores the raw combo index. When the header DTO is built, index 0
                // becomes a null Insr and any other index is sent as is.
                InvoiceHeader.RuleOfSend = cbxRuleOfSend.SelectedIndex; 

                InvoiceHeader.ShomareBarname = txtShomareBarname.Text;
                InvoiceHeader.ShomareBarnameMarja = txtShomareBarnameMarja.Text;
                InvoiceHeader.CodeMeliFrestande = txtCodeMeliFrestande.Text;
                InvoiceHeader.CodeMeliGirande = txtCodeMeliGirande.Text;
                InvoiceHeader.CodeMeliRanande = txtCodeMeliRanande.Text;
                // The weight is parsed directly, not through ZeroIfEmpty, so an empty or
                // non-numeric box raises a FormatException that the header catch reports.
                InvoiceHeader.SumVaznKhales = double.Parse(txtSumVaznKhales.Text);
                InvoiceHeader.ShomareNavgan = txtShomareNavgan.Text;
                // NoeBarname is one-based: the first combo entry (index 0) is stored as 1. It is
                // later cast to byte for Lt.
                InvoiceHeader.NoeBarname = cbxNoeBarname.SelectedIndex+1;
                // Calling ToString on SelectedValue needs a selection in each of the four origin
                // and destination combos. With no selection it throws into the header catch.
                InvoiceHeader.KeshvarMabda = cbxKeshvarMabda.SelectedValue.ToString();
                InvoiceHeader.ShahrMabda = cbxShahrMabda.SelectedValue.ToString();
                InvoiceHeader.KeshvarMaghsad = cbxKeshvarMaghsad.SelectedValue.ToString();
                InvoiceHeader.ShahrMaghsad = cbxShahrMaghsad.SelectedValue.ToString();

                // Each waybill goods row becomes a ShippingGoodDto holding only its name (Sgt) and
                // identifier (Sgid). The same list is sent as Sg and is also kept on the header as
                // JSON.
                var shippingGood = new List<ShippingGoodDto>();
                foreach (var item in BarnameKala)
                {
                    var goods = new ShippingGoodDto()
                    {
                        Sgt = item.KalaName,
                        Sgid = item.KalaShenase
                    };
                    shippingGood.Add(goods);
                }

                InvoiceHeader.KalaBarname = JsonConvert.SerializeObject(shippingGood);

                // Marja is replaced only when the subject value is above 1 and the reference combo
                // has no selected item; the typed combo text is then used. Otherwise Marja keeps
                // its existing value. It is sent as Irtaxid.
                if ((int)cbxMozoo.SelectedValue > 1)
                    if(cbxMarja.SelectedValue==null)
                        if(cbxMarja.Text!=null)
                        {
                            InvoiceHeader.Marja = cbxMarja.Text;
                        }

                // d is the issue date parsed from the date box. Its Unix milliseconds are computed
                // through a DateTimeOffset built at the machine's local offset.
                var d = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
                
                var dt = new DateTimeOffset(d);
                var dateUnix = dt.ToUnixTimeMilliseconds();
                InvoiceHeader.DateSodoorInvoice = txtDate.Text;
                InvoiceHeader.DateSodoorInvoiceMiladi = d.ToString("yyyy/MM/dd HH:mm:ss");
                // The creation fields are stamped with the current time, once through
                // ConvertToShamsiText and once as a yyyy/MM/dd HH:mm:ss string.
                InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
                InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

                // dateUnix2 is the current time in Unix milliseconds and is sent as Indati2m.
                var dt2 = new DateTimeOffset(DateTime.Now);
                var dateUnix2 = dt2.ToUnixTimeMilliseconds();


                // Converting the milliseconds back with ToLocalTime gives the same instant as d,
                // now as a local DateTimeOffset.
                var tim = DateTimeOffset.FromUnixTimeMilliseconds(dateUnix).ToLocalTime();
                var year = tim.DateTime.Year;
                // The check looks only at the first digit of the year. A year such as 1402 starts
                // with "1", so tim goes through ConvertToMiladi and the stored Miladi issue text
                // is rebuilt from d. A year such as 2024 starts with "2" and is left unchanged.
                if (year.ToString().Substring(0, 1) == "1")
                {
                    tim = Utilities.ConvertToMiladi(tim.DateTime);
                    InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(d).ToString("yyyy/MM/dd HH:mm:ss");
                }


                // dateUnix3, taken from the possibly converted tim, is sent as Indatim. The tax id
                // below is generated from the same tim.DateTime together with the company tax id
                // and Radif.
                var tim2 = new DateTimeOffset(tim.DateTime);
                var dateUnix3 = tim2.ToUnixTimeMilliseconds();


                //-------------------------------------------------------------------------
                //--------------------------Generate Key Service---------------------------
                //-------------------------------------------------------------------------

                var  newTaxId = (TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(InvoiceHeader.IdTaxCompany, Radif,
                                        tim.DateTime));

                // The settlement combo picks the split. In every case the base is SumInvoice minus
                // SumSaierMaliat minus SumMaliat. Example: SumInvoice 1,090,000, SumSaierMaliat 0
                // and SumMaliat 90,000 give a base of 1,000,000. Type 1 puts all of it in
                // SumNaghd, and type 2 puts all of it in SumNesie.
                switch ((int)cbxKindTasvie.SelectedValue)
                {
                    case 1:

                        InvoiceHeader.Tasvie = 1; 
                        InvoiceHeader.SumNesie = 0;
                        InvoiceHeader.SumNaghd = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat -
                                                 InvoiceHeader.SumMaliat;
                        break;
                    case 2:
                        InvoiceHeader.Tasvie = 2; 
                        InvoiceHeader.SumNaghd = 0;
                        InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat -
                                                 InvoiceHeader.SumMaliat;
                        break;
                    default:
                        // Any other combo value is stored as mixed settlement 3, and the typed
                        // cash amount is subtracted from the base to get the credit part. With a
                        // base of 1,000,000 and cash of 400,000, SumNesie is 600,000 and SumNaghd
                        // is 400,000.
                        InvoiceHeader.Tasvie = 3;  
                        InvoiceHeader.SumNesie = InvoiceHeader.SumInvoice - InvoiceHeader.SumSaierMaliat -
                                                 InvoiceHeader.SumMaliat-double.Parse(txtMablaghNaghd.Text);
                        // When the typed cash equals or exceeds the base, SumNesie comes out zero
                        // or negative, and the two tax totals are then added back. With cash
                        // 1,050,000 it becomes -50,000 + 0 + 90,000 = 40,000.
                        InvoiceHeader.SumNesie = InvoiceHeader.SumNesie <= 0 ? InvoiceHeader.SumNesie + InvoiceHeader.SumSaierMaliat + InvoiceHeader.SumMaliat : InvoiceHeader.SumNesie ;
                        // The cash box is parsed without ZeroIfEmpty, so an empty box throws into
                        // the header catch. A negative cash figure is stored as 0.
                        InvoiceHeader.SumNaghd = double.Parse(txtMablaghNaghd.Text);
                        InvoiceHeader.SumNaghd = InvoiceHeader.SumNaghd <= 0 ? 0 : InvoiceHeader.SumNaghd;
                        break;
                }
                InvoiceHeader.TaxId = newTaxId;
                double sumPrepaymentVat = 0;
                // Each line gets a share of the cash amount in proportion to its SumMablagh over
                // SumMabBaadTakhfif. Applying the same ratio to its MabMaliat gives its prepaid
                // tax, and both are rounded down. Example: SumNaghd 400,000 and SumMabBaadTakhfif
                // 1,000,000, with a line of SumMablagh 500,000 and MabMaliat 45,000, give Naghd
                // 200,000 and SumMaliatAzPardakht 18,000.
                foreach (var item in InvoiceBody)
                {
                    // The division is done in double. With SumMabBaadTakhfif at zero the shares
                    // become infinite or NaN, and the decimal casts in the body loop then throw
                    // into the body catch.
                    item.Naghd = Math.Floor((item.SumMablagh * InvoiceHeader.SumNaghd) / InvoiceHeader.SumMabBaadTakhfif);
                    item.SumMaliatAzPardakht = Math.Floor((item.MabMaliat * InvoiceHeader.SumNaghd) /
                                               InvoiceHeader.SumMabBaadTakhfif); 
                    sumPrepaymentVat += item.SumMaliatAzPardakht;
                }
                // Because each line is floored on its own, this header total is the sum of the
                // floored line values. It can be a few units below flooring one computation over
                // the whole invoice.
                InvoiceHeader.SumMaliatAzPardakht = Math.Floor(sumPrepaymentVat);


                //-------------------------------------------------------------------------
                //--------------------------Create Dto-------------------------------------
                //-------------------------------------------------------------------------

                var newInvoiceNumber = (long.Parse(Utilities.ZeroIfEmpty(txtCode.Text))).ToString("D10");
                // Inno is the code padded to ten digits, so 123 is sent as 0000000123. Empty
                // strings are mapped to null for the optional identifiers, contract id and notes,
                // so those fields are sent as null rather than blank. Tax17 is converted to
                // decimal through its string form, and double totals are cast to decimal.
                // headerDto is a class field that is wrapped together with bodyDto and paymentDto
                // before sending.
                headerDto = new InvoiceHeaderDto()
                {
                    Taxid = newTaxId,
                    Indatim = dateUnix3,
                    Indati2m = dateUnix2,
                    Inty = InvoiceHeader.Kind,
                    Inno = newInvoiceNumber,
                    Irtaxid = InvoiceHeader.Marja,
                    Inp = InvoiceHeader.Olgoo,
                    Ins = InvoiceHeader.Mozoo,
                    Tins = InvoiceHeader.CodeEghtesadiCompany,
                    Bid = InvoiceHeader.NationalCodeCustomer == "" ? null : InvoiceHeader.NationalCodeCustomer,
                    Tinb=InvoiceHeader.CodeEghtesadiCustomer == "" ? null : InvoiceHeader.CodeEghtesadiCustomer,
                    Sbc=InvoiceHeader.CodeShobeCompany == "" ? null : InvoiceHeader.CodeShobeCompany,
                    Bpc=InvoiceHeader.CodePostiCustomer == "" ? null : InvoiceHeader.CodePostiCustomer,
                    Bbc=InvoiceHeader.CodeShobeCustomer == "" ? null : InvoiceHeader.CodeShobeCustomer,
                    Scln = txtCodeParvaneGomroki.Text == "" ? null : txtCodeParvaneGomroki.Text,
                    Tob = InvoiceHeader.KindCustomer,
                    Crn = InvoiceHeader.SabtGharardadId == "" ? null : InvoiceHeader.SabtGharardadId,
                    Tprdis = (decimal)InvoiceHeader.SumMabGhablTakhfif,
                    Tdis = (decimal)InvoiceHeader.SumTakhfif,
                    Tadis = (decimal)InvoiceHeader.SumMabBaadTakhfif,
                    Tvam = (decimal)InvoiceHeader.SumMaliat,
                    Todam = (decimal)InvoiceHeader.SumSaierMaliat,
                    Tbill = (decimal)InvoiceHeader.SumInvoice,
                    Tonw =(decimal) InvoiceHeader.SumVaznKhales,
                    Setm = InvoiceHeader.Tasvie,
                    Cap = (decimal)InvoiceHeader.SumNaghd,
                    Insp = (decimal) InvoiceHeader.SumNesie,
                    Tvop = (decimal)InvoiceHeader.SumMaliatAzPardakht,
                    Tax17=decimal.Parse(InvoiceHeader.Tax17.ToString()),
                    Lno=InvoiceHeader.ShomareBarname,
                    Lrno=InvoiceHeader.ShomareBarnameMarja,
                    Ocu=InvoiceHeader.KeshvarMabda,
                    Oci=InvoiceHeader.ShahrMabda,
                    Dco=InvoiceHeader.KeshvarMaghsad,
                    Dci=InvoiceHeader.ShahrMaghsad,
                    Tid=InvoiceHeader.CodeMeliFrestande,
                    Rid=InvoiceHeader.CodeMeliGirande,
                    Lt=(byte)InvoiceHeader.NoeBarname,
                    Cno=InvoiceHeader.ShomareNavgan,
                    Did=InvoiceHeader.CodeMeliRanande,
                    Sg=shippingGood,
                    Insr=cbxRuleOfSend.SelectedIndex==0 ? (int?)null : cbxRuleOfSend.SelectedIndex,
                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text,
                };
                
              

            }
            catch (Exception e)
            {

                // An exception while reading controls, parsing numbers, converting dates,
                // generating the tax id or building the header ends the method here. The body,
                // payments, sending and database save are all skipped.
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();
                return;

            }
            
            //-------------------------------------------------------------------------
            //--------------------------Create BodyDto---------------------------------
            //-------------------------------------------------------------------------
            

            try
            {
                // Each InvoiceBody line maps field by field to an InvoiceBodyDto, with doubles
                // cast to decimal. The cash share and prepaid tax computed above are sent as Cop
                // and Vop, and an empty HagholAmalId is sent as null.
                foreach (var item in InvoiceBody)
                {
                    var invBodyDto = new InvoiceBodyDto
                    {
                        Sstid = item.KalaIdTax,
                        Sstt = item.KalaName,
                        Am = (decimal) item.Tedad,
                        Mu = item.VahedId.ToString(),
                        Fee = (decimal) (item.Mablagh),
                        Prdis = (decimal) (item.MabGhablTakhfif),
                        Dis = (decimal) (item.MabTakhfif),
                        Adis = (decimal) (item.MabBaadTakhfif),
                        Vra = (decimal) (item.NerkhMaliat),
                        Vam = (decimal) (item.MabMaliat),
                        Odt = item.MozooSaierMaliat,
                        Odr = (decimal) (item.NerkhSaierMaliat),
                        Odam = (decimal) (item.MabSaierMaliat),
                        Olt = item.MozooSaierVojooh,
                        Olr = (decimal) (item.NerkhSaierVojooh),
                        Olam = (decimal) (item.MabSaierVojooh),
                        Cop = (decimal) (item.Naghd),
                        Vop = (decimal) (item.SumMaliatAzPardakht),
                        Bsrn = item.HagholAmalId=="" ? null : item.HagholAmalId,
                        Tsstam = (decimal)(item.SumMablagh)
                    };
                    // Lines are appended to the bodyDto field, which is the list placed in the
                    // invoice wrapper below.
                    bodyDto.Add(invBodyDto);
                }

            }
            catch (Exception e)
            {

                // A failed line conversion stops the method before the payments are read or
                // anything is sent.
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine +  e.Message, "error");
                winMessage.ShowDialog();
                return;

            }



            try
            {
                // Each InvoicePay row becomes a PaymentDto, and empty identifier strings are sent
                // as null. The amount is cast to long, which drops any fraction, so 1500.9 is sent
                // as 1500.
                foreach (var item in InvoicePay)
                {
                    var dto = new PaymentDto
                    {
                        Iinn = item.NumSwich == "" ? null : item.NumSwich,
                        Acn = item.NumPazirande == "" ? null : item.NumPazirande,
                        Trmn = item.NumPayane == "" ? null : item.NumPayane,
                        Pmt = item.KindPardakht,
                        Trn = item.NumPeygiri == "" ? null : item.NumPeygiri,
                        Pcn = item.NumKart == "" ? null : item.NumKart,
                        Pid = item.NationalCode == "" ? null : item.NationalCode,
                        Pv = (long) item.SumPay
                    };
                    paymentDto.Add(dto);
                }

            }
            catch (Exception e)
            {
                
                // A payment conversion failure returns before the send step.
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();
                return;

            }
            
            //-------------------------------------------------------------------------
            //--------------------------Send Data ---- InvoiceDto----------------------
            //-------------------------------------------------------------------------
            
            var invoiceDto = new List<InvoiceDto>() { new InvoiceDto() { Body = bodyDto, Header = headerDto, Payments = paymentDto } };



            // invoiceDto wraps exactly one invoice built from the three class fields. When
            // SaveInvoice is set, nothing is sent, and a notice is shown only when SendAllAuto is
            // off. Control then still reaches the database save.
            try
            {

                if (SaveInvoice)
                {
                    if (!SendAllAuto)
                    {
                        winMessageDialog winMessage = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        winMessage.ShowDialog();
                    }
                }
                else
                {
                    // Only the first result of the response is read. Its Uid and ReferenceNumber
                    // are written to InvoiceHeader before SaveToDatabaseInvoice runs, so the local
                    // record carries them.
                    var result = TaxApiService.Instance.TaxApis.SendInvoices(invoiceDto, null).Body.Result.First();

                    var newUid = result.Uid;
                    var refNum = result.ReferenceNumber;
                    InvoiceHeader.RefrenceId = refNum;
                    InvoiceHeader.UId = newUid;
                    // When SendAllAuto is set, the success dialog is not shown.
                    if (!SendAllAuto)
                    {
                        winMessageDialog winMessage = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        winMessage.ShowDialog();
                    }

                }


            }
            catch (Exception e)
            {
                
                // A send failure, including a response with no result for First, returns here.
                // SaveToDatabaseInvoice does not run, so the invoice is not written locally on
                // this pass.
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در سامانه مودیان" + Environment.NewLine + "عدم پاسخ سامانه" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();
                return;

            }

            //-------------------------------------------------------------------------
            //--------------------------Save Data ---- DataBase-----------------------
            //-------------------------------------------------------------------------

            try
            {

                // This runs after a successful send or after a pass with SaveInvoice set. Its
                // exceptions are shown in a dialog, after which the method ends.
                SaveToDatabaseInvoice();

                

            }
            catch (Exception e)
            {
                
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();


            }


        }




        //-------------------------------------------------------------------------
        //--------------------------End Get Data For Send In Barname---------------
        //-------------------------------------------------------------------------






        







        //-------------------------------------------------------------------------
        //--------------------------Get Data For Send In Forush----------------------
        //-------------------------------------------------------------------------

        private void SendForushKind2()
        {

            


            // Same Radif lookup as in SendBarname. Here, though, the lookup, the control reads,
            // the date conversions and tax id generation sit outside any try block, so their
            // exceptions reach the caller instead of showing a dialog.
            long Radif = 0;
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                if (IDInvoice == 0)
                    Radif = db.InvoiceRepository.GetMaxRadif();
                else
                    Radif = InvoiceHeader.Radif;
            }
            
            // Only the common header fields are copied. No waybill, goods, weight or route
            // controls are read.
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

            // Same Marja rule as in SendBarname: typed text is used only for a subject value above
            // 1 with no selected reference item.
            if ((int)cbxMozoo.SelectedValue > 1)
                if (cbxMarja.SelectedValue == null)
                    if (cbxMarja.Text != null)
                    {
                        InvoiceHeader.Marja = cbxMarja.Text;
                    }

            // Same date handling as in SendBarname: d supplies the issue-date milliseconds, and
            // the creation fields are stamped with the current time.
            var d = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
            
            var dt = new DateTimeOffset(d);
            var dateUnix = dt.ToUnixTimeMilliseconds();
            InvoiceHeader.DateSodoorInvoice = txtDate.Text;
            InvoiceHeader.DateSodoorInvoiceMiladi = d.ToString("yyyy/MM/dd HH:mm:ss");
            InvoiceHeader.DateIjadInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
            InvoiceHeader.DateIjadInvoiceMiladi = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            var dt2 = new DateTimeOffset(DateTime.Now);
            var dateUnix2 = dt2.ToUnixTimeMilliseconds();

            
            var tim = DateTimeOffset.FromUnixTimeMilliseconds(dateUnix).ToLocalTime();
            var year = tim.DateTime.Year;
            // Same first-digit year check: a year beginning with 1 is passed through
            // ConvertToMiladi, and the stored Miladi issue text is rebuilt from d.
            if(year.ToString().Substring(0,1)=="1")
            {
                tim = Utilities.ConvertToMiladi(tim.DateTime);
                InvoiceHeader.DateSodoorInvoiceMiladi = Utilities.ConvertToMiladi(d).ToString("yyyy/MM/dd HH:mm:ss");
            }


            // dateUnix3 from tim is sent as Indatim, and tim.DateTime also feeds GenerateTaxId, so
            // both use the same date.
            var tim2 = new DateTimeOffset(tim.DateTime);
            var dateUnix3 = tim2.ToUnixTimeMilliseconds();


            //-------------------------------------------------------------------------
            //--------------------------Generate Key Service---------------------------
            //-------------------------------------------------------------------------

            var  newTaxId = (TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(InvoiceHeader.IdTaxCompany, Radif,
                tim.DateTime));



            // Settlement is fixed at 1 and no cash or credit split is computed. The header sums
            // and line cash fields are neither recalculated nor sent.
            InvoiceHeader.Tasvie = 1;
            InvoiceHeader.TaxId = newTaxId;
            

            //-------------------------------------------------------------------------
            //--------------------------Create Dto-------------------------------------
            //-------------------------------------------------------------------------

            var newInvoiceNumber = (long.Parse(Utilities.ZeroIfEmpty(txtCode.Text))).ToString("D10");
            try
            {
                 // The header carries the seller-side fields, totals, Tax17, Insr and notes. Buyer
                 // identifiers, settlement type, cash, credit and prepaid-tax totals are not set.
                 // Only the building of this DTO is guarded by the catch below.
                 headerDto = new InvoiceHeaderDto()
                {
                    Taxid = newTaxId,
                    Indatim = dateUnix3,
                    Indati2m = dateUnix2,
                    Inty = InvoiceHeader.Kind,
                    Inno = newInvoiceNumber,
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
                    Insr = cbxRuleOfSend.SelectedIndex == 0 ? (int?)null : cbxRuleOfSend.SelectedIndex,
                    Nti1 = txtNote1.Text == "" ? null : txtNote1.Text,
                    Nti2 = txtNote2.Text == "" ? null : txtNote2.Text,
                };
            }
            catch (Exception e)
            {
                
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات سرآمد صورت حساب" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();
                return;

            }
            
            //-------------------------------------------------------------------------
            //--------------------------Create BodyDto---------------------------------
            //-------------------------------------------------------------------------
            

            try
            {
                // Lines map as in SendBarname, except that Cop and Vop are left out.
                foreach (var item in InvoiceBody)
                {
                    var invBodyDto = new InvoiceBodyDto
                    {
                        Sstid = item.KalaIdTax,
                        Sstt = item.KalaName,
                        Am = (decimal) item.Tedad,
                        Mu = item.VahedId.ToString(),
                        Fee = (decimal) (item.Mablagh),
                        Prdis = (decimal) (item.MabGhablTakhfif),
                        Dis = (decimal) (item.MabTakhfif),
                        Adis = (decimal) (item.MabBaadTakhfif),
                        Vra = (decimal) (item.NerkhMaliat),
                        Vam = (decimal) (item.MabMaliat),
                        Odt = item.MozooSaierMaliat,
                        Odr = (decimal) (item.NerkhSaierMaliat),
                        Odam = (decimal) (item.MabSaierMaliat),
                        Olt = item.MozooSaierVojooh,
                        Olr = (decimal) (item.NerkhSaierVojooh),
                        Olam = (decimal) (item.MabSaierVojooh),
                        Bsrn = item.HagholAmalId == "" ? null : item.HagholAmalId,
                        Tsstam = (decimal) (item.SumMablagh)
                    };
                    bodyDto.Add(invBodyDto);
                }

            }
            catch (Exception e)
            {

                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات بدنه صورت حساب" + Environment.NewLine +  e.Message, "error");
                winMessage.ShowDialog();
                return;

            }



            try
            {
                // Payments map as in SendBarname: empty strings become null, and the amount is
                // cast to long.
                foreach (var item in InvoicePay)
                {
                    var dto = new PaymentDto
                    {
                        Iinn = item.NumSwich == "" ? null : item.NumSwich,
                        Acn = item.NumPazirande == "" ? null : item.NumPazirande,
                        Trmn = item.NumPayane == "" ? null : item.NumPayane,
                        Pmt = item.KindPardakht,
                        Trn = item.NumPeygiri == "" ? null : item.NumPeygiri,
                        Pcn = item.NumKart == "" ? null : item.NumKart,
                        Pid = item.NationalCode == "" ? null : item.NationalCode,
                        Pv = (long) item.SumPay
                    };
                    paymentDto.Add(dto);
                }

            }
            catch (Exception e)
            {
                
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در تبدیل اطلاعات پرداخت صورت حساب" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();
                return;

            }
            
            //-------------------------------------------------------------------------
            //--------------------------Send Data ---- InvoiceDto----------------------
            //-------------------------------------------------------------------------

            var invoiceDto = new List<InvoiceDto>() { new InvoiceDto() { Body = bodyDto, Header = headerDto, Payments = paymentDto } };

            try
            {

                // The branching matches SendBarname: with SaveInvoice set, nothing is sent, and a
                // notice is shown unless SendAllAuto is set.
                if (SaveInvoice)
                {
                    if (!SendAllAuto)
                    {
                        winMessageDialog winMessage = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت در در نرم افزار ذخیره گردید" + Environment.NewLine + "توجه داشته باشید صورت حساب به سامانه ارسال نشده است و فقط در نرم افزار ذخیره شده و برای ارسال باید مجدد آن را باز کرده و ارسال صورت حساب را انتخاب کنید", "success");
                        winMessage.ShowDialog();
                    }

                }
                else
                {
                    // Only the first result is read, and its Uid and ReferenceNumber are stored on
                    // InvoiceHeader for the database save that follows.
                    var result = TaxApiService.Instance.TaxApis.SendInvoices(invoiceDto, null).Body.Result.First();

                    var newUid = result.Uid;
                    var refNum = result.ReferenceNumber;
                    InvoiceHeader.RefrenceId = refNum;
                    InvoiceHeader.UId = newUid;
                    if (!SendAllAuto)
                    {
                        winMessageDialog winMessage = new winMessageDialog(false, "عملیات موفق", "صورت حساب با موفقیت به سامانه مودیان ارسال گردید" + Environment.NewLine + "لطفا از گزینه بررسی وضعیت ، پیگیر وضعیت صورتحساب باشید", "success");
                        winMessage.ShowDialog();
                    }

                }
                

            }
            catch (Exception e)
            {
                
                // A send failure returns before SaveToDatabaseInvoice.
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در ارسال اطلاعات به سامانه" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();
                return;

            }

            //-------------------------------------------------------------------------
            //--------------------------Save Data ---- DataBase-----------------------
            //-------------------------------------------------------------------------

            try
            {

                // This runs after a successful send or after a pass with SaveInvoice set. A
                // failure here is reported in a dialog.
                SaveToDatabaseInvoice();

                

            }
            catch (Exception e)
            {
                
                winMessageDialog winMessage = new winMessageDialog(false, "خطا", "خطا در ثبت اطلاعات در دیتابیس داخلی نرم افزار" + Environment.NewLine + e.Message, "error");
                winMessage.ShowDialog();


            }


        }
        
        //-------------------------------------------------------------------------
        //--------------------------End Get Data For Send In Forush----------------
        //-------------------------------------------------------------------------

    }

}
