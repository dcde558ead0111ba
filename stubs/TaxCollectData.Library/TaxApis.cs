// Stand-in for the tax administration's client library (TaxApis) together with the tax server
// behind it. Nothing leaves the process: the "server" is the list of invoices kept here.
// - RequestToken checks the request and hands out a new token on every call.
// - SendInvoices accepts every invoice, gives it a new Uid and reference number and keeps it.
// - The inquiries answer from what was sent: SUCCESS for a kept invoice, NOT_FOUND for an
//   unknown reference.
// - GetEconomicCodeInformation knows no economic code and answers null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TaxCollectData.Library.Dto;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Inquiry.Response;
using TaxCollectData.Library.Dto.Request;
using TaxCollectData.Library.Dto.Respone;
using TaxCollectData.Library.Dto.Send;
using TaxCollectData.Library.Dto.Send.ERespose;
using TaxCollectData.Library.Dto.Transfer;

namespace TaxCollectData.Library
{
    public sealed class TaxApis
    {
        private const string Success = "SUCCESS";
        private const string NotFound = "NOT_FOUND";

        private readonly object _gate = new object();
        private readonly List<SentInvoice> _sent = new List<SentInvoice>();

        internal TaxApis()
        {
        }

        /// <summary>
        /// Asks the tax server for a token for the company with this memory ID and private key.
        /// Throws ArgumentException when a setting is missing or malformed.
        /// </summary>
        public TokenModel RequestToken(TokenRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (!Uri.TryCreate(request.BaseUrl, UriKind.Absolute, out Uri baseUrl)
                || (baseUrl.Scheme != Uri.UriSchemeHttp && baseUrl.Scheme != Uri.UriSchemeHttps))
            {
                throw new ArgumentException("The base URL must be an absolute http or https address.", nameof(request));
            }
            if (string.IsNullOrWhiteSpace(request.ApiVersion) || string.IsNullOrWhiteSpace(request.ClientType))
            {
                throw new ArgumentException("The API version and the client type are required.", nameof(request));
            }
            if (request.MemoryId == null || request.MemoryId.Length != 6 || !request.MemoryId.All(char.IsAsciiLetterOrDigit))
            {
                throw new ArgumentException("The memory ID must be 6 letters or digits.", nameof(request));
            }
            if (string.IsNullOrWhiteSpace(request.PrivateKey))
            {
                throw new ArgumentException("The private key is required.", nameof(request));
            }
            return new TokenModel { Token = Guid.NewGuid().ToString("N") };
        }

        /// <summary>
        /// Sends the invoices. Each is accepted and kept, with a new Uid and reference number;
        /// the receipts come back in the order of the list. The in-process server has no use for
        /// extra request headers.
        /// </summary>
        public SendResponse SendInvoices(List<InvoiceDto> invoices, Dictionary<string, string> headers = null)
        {
            if (invoices == null)
            {
                throw new ArgumentNullException(nameof(invoices));
            }
            var receipts = new List<PacketResponse>();
            lock (_gate)
            {
                foreach (InvoiceDto invoice in invoices)
                {
                    var kept = new SentInvoice(invoice, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), DateTime.Now);
                    _sent.Add(kept);
                    receipts.Add(new PacketResponse { Uid = kept.Uid, ReferenceNumber = kept.ReferenceNumber });
                }
            }
            return new SendResponse { Body = new SendResult { Result = receipts } };
        }

        /// <summary>One result for each reference number, in the order given.</summary>
        public Task<List<InquiryResultModel>> InquiryByReferenceIdAsync(List<string> referenceIds)
        {
            if (referenceIds == null)
            {
                throw new ArgumentNullException(nameof(referenceIds));
            }
            lock (_gate)
            {
                List<InquiryResultModel> results = referenceIds
                    .Select(reference =>
                    {
                        SentInvoice kept = _sent.LastOrDefault(s => s.ReferenceNumber == reference);
                        return kept == null
                            ? new InquiryResultModel { Status = NotFound, ReferenceNumber = reference }
                            : Result(kept);
                    })
                    .ToList();
                return Task.FromResult(results);
            }
        }

        /// <summary>
        /// The results for the invoices received from the day <paramref name="start"/> to the day
        /// <paramref name="end"/>, both included, each a Persian (Shamsi) date written yyyyMMdd,
        /// such as 14020705.
        /// </summary>
        public List<InquiryResultModel> InquiryByTimeRange(string start, string end)
        {
            CheckPersianDay(start, nameof(start));
            CheckPersianDay(end, nameof(end));
            lock (_gate)
            {
                return _sent
                    .Where(s =>
                    {
                        string day = PersianDay(s.ReceivedAt);
                        return string.CompareOrdinal(day, start) >= 0 && string.CompareOrdinal(day, end) <= 0;
                    })
                    .Select(Result)
                    .ToList();
            }
        }

        /// <summary>What the tax server knows about an economic code: here, nobody, so null.</summary>
        public EconomicCodeModel GetEconomicCodeInformation(string economicCode)
        {
            return null;
        }

        private static InquiryResultModel Result(SentInvoice kept)
        {
            return new InquiryResultModel { Status = Success, ReferenceNumber = kept.ReferenceNumber, UId = kept.Uid };
        }

        private static void CheckPersianDay(string day, string name)
        {
            if (day == null || day.Length != 8 || !day.All(char.IsAsciiDigit))
            {
                throw new ArgumentException("The day must be a Persian date written yyyyMMdd.", name);
            }
        }

        private static string PersianDay(DateTime time)
        {
            var calendar = new PersianCalendar();
            return calendar.GetYear(time).ToString("0000") + calendar.GetMonth(time).ToString("00") + calendar.GetDayOfMonth(time).ToString("00");
        }
    }
}
