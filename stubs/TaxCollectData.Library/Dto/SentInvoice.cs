// Part of the stand-in for the tax server behind the tax administration's client library: an
// invoice the in-process server has accepted and keeps, with the Uid and reference number it
// gave it and when it got it.
using System;
using TaxCollectData.Library.Dto.Content;

namespace TaxCollectData.Library.Dto
{
    internal sealed record SentInvoice(InvoiceDto Invoice, string Uid, string ReferenceNumber, DateTime ReceivedAt);
}
