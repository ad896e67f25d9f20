/*
 * Turns a batch of domain VAT invoices into API invoice models, one model per invoice, in order of
 * invoice date. Seller template and series come from the company held in AppContext.Current, which
 * is read once and shared by every invoice in the batch. Each model is built from parts filled
 * from the invoice and its products: general info, buyer, seller, item lines, summary totals,
 * custom metadata, payments and one tax breakdown. Many API fields are fixed strings rather than
 * values taken from the invoice.
 */
namespace Parse.Velmedor
{
    public class ApiParserService : Parse.Core.IService.IApiParserService
    {
        /// <summary>
        /// Returns a new list with one model per input invoice, so an empty input gives an empty
        /// list. The input list itself is not reordered. Amounts are written with decimal ToString,
        /// so their format follows the current culture.
        /// </summary>
        public System.Collections.Generic.List<Parse.Core.Models.InvoiceModels> ConvertToAPIModel(System.Collections.Generic.List<Parse.Core.Domain.InvoiceVAT> invoices)
        {
            Parse.Core.Domain.Company company = Parse.Core.AppContext.Current.company;
            System.Collections.Generic.List<Parse.Core.Models.InvoiceModels> result = new System.Collections.Generic.List<Parse.Core.Models.InvoiceModels>();
            // OrderBy is stable, so invoices with equal ArisingDate keep their input order in the
            // result.
            foreach (Parse.Core.Domain.InvoiceVAT invoice in System.Linq.Enumerable.OrderBy(invoices, new System.Func<Parse.Core.Domain.InvoiceVAT, System.DateTime>((inv => inv.ArisingDate))))
            {
                Parse.Core.Models.InvoiceInfo generalInfo = new Parse.Core.Models.InvoiceInfo();
                generalInfo.transactionUuid = invoice.Fkey;
                // The invoice type is the first six characters of the company InvPattern, while
                // the full pattern becomes the template code. Both are empty when InvPattern is
                // null or empty.
                generalInfo.invoiceType = !string.IsNullOrEmpty(company.InvPattern) ? company.InvPattern.Substring(0, 6) : "";
                generalInfo.templateCode = !string.IsNullOrEmpty(company.InvPattern) ? company.InvPattern : "";
                generalInfo.invoiceSeries = !string.IsNullOrEmpty(company.InvSerial) ? company.InvSerial : "";
                string issuedDate = "";
                // Only invoices dated before today get an issued date. Invoices dated today or
                // later keep an empty string.
                if (invoice.ArisingDate < System.DateTime.Now.Date)
                {
                    // Adding 23:59:59 moves a midnight ArisingDate to the last second of the same
                    // day. An ArisingDate that already has a time of 08:00 would land at 07:59:59
                    // on the next day.
                    System.DateTime endOfDay = invoice.ArisingDate.AddHours(23d).AddMinutes(59d).AddSeconds(59d);
                    issuedDate = Parse.Core.Utils.NumberUtil.ConvertToUnixTime(endOfDay).ToString();
                }
                generalInfo.invoiceIssuedDate = issuedDate;
                generalInfo.currencyCode = "VND";
                generalInfo.adjustmentType = "1";
                generalInfo.paymentStatus = "true";
                // Kept in a local so the same value feeds both paymentType here and the single
                // Payment entry added near the end.
                string paymentMethod = "TM/CK";
                generalInfo.paymentType = paymentMethod;
                generalInfo.paymentTypeName = "0";
                generalInfo.cusGetInvoiceRight = true;
                generalInfo.buyerIdType = "1";
                generalInfo.buyerIdNo = invoice.CusTaxCode;
                Parse.Core.Models.BuyerInfo buyerInfo = new Parse.Core.Models.BuyerInfo();
                buyerInfo.buyerAddressLine = invoice.CusAddress;
                buyerInfo.buyerCode = invoice.CusCode;
                buyerInfo.buyerIdNo = invoice.CusTaxCode;
                buyerInfo.buyerBankName = invoice.CusBankName;
                buyerInfo.buyerBankAccount = invoice.CusBankNo;
                buyerInfo.buyerIdNo = invoice.CusTaxCode;
                buyerInfo.buyerIdType = "1";
                buyerInfo.buyerName = invoice.Buyer;
                buyerInfo.buyerLegalName = invoice.CusComName;
                buyerInfo.buyerPhoneNumber = invoice.CusPhone;
                buyerInfo.buyerTaxCode = invoice.CusTaxCode;
                buyerInfo.buyerEmail = invoice.CusEmail;
                Parse.Core.Models.SellerInfo sellerInfo = new Parse.Core.Models.SellerInfo();
                sellerInfo.sellerAddressLine = invoice.ComAddress;
                sellerInfo.sellerBankAccount = invoice.ComBankNo;
                sellerInfo.sellerBankName = invoice.ComBankName;
                sellerInfo.sellerEmail = "";
                sellerInfo.sellerLegalName = invoice.ComName;
                sellerInfo.sellerPhoneNumber = invoice.ComPhone;
                sellerInfo.sellerTaxCode = invoice.ComTaxCode;
                System.Collections.Generic.List<Parse.Core.Models.ItemInfo> items = new System.Collections.Generic.List<Parse.Core.Models.ItemInfo>();
                System.Collections.Generic.List<Parse.Core.Models.ItemInfo> saleItems = new System.Collections.Generic.List<Parse.Core.Models.ItemInfo>();
                System.Collections.Generic.List<Parse.Core.Models.ItemInfo> promotionItems = new System.Collections.Generic.List<Parse.Core.Models.ItemInfo>();
                // Each product becomes one item line. Its Type decides which group the line joins,
                // and products with a Type other than 0 or 1 are left out.
                foreach (Parse.Core.Domain.ProductInv product in invoice.Products)
                {
                    Parse.Core.Models.ItemInfo item = new Parse.Core.Models.ItemInfo();
                    // The per-line discount field is fixed at "0.0", while the product's own
                    // discount amount goes into itemDiscount.
                    item.discount = "0.0";
                    item.itemCode = product.Code;
                    item.itemDiscount = product.DiscountAmount.ToString();
                    item.itemName = product.Name;
                    item.itemTotalAmountWithoutTax = product.Total.ToString();
                    // Every line, including the promotion header and the discount line, gets
                    // lineNumber "1".
                    item.lineNumber = "1";
                    item.quantity = product.Quantity.ToString();
                    item.taxAmount = product.VATAmount.ToString();
                    item.taxPercentage = product.VATRate.ToString();
                    item.unitName = product.Unit;
                    item.unitPrice = product.Price.ToString();
                    item.expDate = product.ProDate;
                    item.itemNote = product.Remark;
                    if (product.Type == 0)
                    {
                        saleItems.Add(item);
                    }
                    else if (product.Type == 1)
                    {
                        promotionItems.Add(item);
                    }
                }
                // Lines are ordered as follows: all sale items first, then the promotion block if
                // there is one, then the discount line last. For example, two Type 0 products and
                // one Type 1 product give sale, sale, promotion header, promotion item.
                items.AddRange(saleItems);
                // The header line with selection "2" is added only when there is at least one
                // promotion product, and it goes just before those products. Its amounts are zero.
                if (promotionItems.Count != 0)
                {
                    Parse.Core.Models.ItemInfo promotionHeader = new Parse.Core.Models.ItemInfo();
                    promotionHeader.selection = "2";
                    promotionHeader.isIncreaseItem = "false";
                    promotionHeader.itemName = "Hàng quảng cáo, KM, hàng mẫu, tặng phẩm không thu tiền";
                    promotionHeader.itemTotalAmountWithoutTax = "0";
                    promotionHeader.lineNumber = "1";
                    promotionHeader.taxAmount = "0";
                    items.Add(promotionHeader);
                    items.AddRange(promotionItems);
                }
                // An invoice-level discount greater than zero becomes one extra line marked
                // selection "3", carrying the discount as its amount without tax. A zero or
                // negative discount adds no line.
                if (invoice.DiscountAmount > decimal.Zero)
                {
                    Parse.Core.Models.ItemInfo discountItem = new Parse.Core.Models.ItemInfo();
                    discountItem.selection = "3";
                    discountItem.isIncreaseItem = "false";
                    discountItem.itemName = "Chiết khấu thương mại";
                    discountItem.itemTotalAmountWithoutTax = invoice.DiscountAmount.ToString();
                    discountItem.lineNumber = "1";
                    discountItem.taxAmount = "0";
                    items.Add(discountItem);
                }
                Parse.Core.Models.SummarizeInfo summarizeInfo = new Parse.Core.Models.SummarizeInfo();
                // Both summary discount fields are fixed at "0", because the invoice discount is
                // carried by the separate discount line rather than here.
                summarizeInfo.discountAmount = "0";
                summarizeInfo.settlementDiscountAmount = "0";
                summarizeInfo.taxPercentage = invoice.VATRate.ToString();
                summarizeInfo.totalAmountWithTax = invoice.Amount.ToString();
                // The amount in words is built from the already formatted total string by passing
                // it to NumberUtil.DocSoThanhChu.
                summarizeInfo.totalAmountWithTaxInWords = Parse.Core.Utils.NumberUtil.DocSoThanhChu(summarizeInfo.totalAmountWithTax);
                summarizeInfo.totalTaxAmount = invoice.VATAmount.ToString();
                summarizeInfo.totalAmountWithoutTax = invoice.Total.ToString();
                // Both totals without tax take invoice.Total, not a sum of the item lines.
                summarizeInfo.sumOfTotalLineAmountWithoutTax = invoice.Total.ToString();
                // Eight custom fields are sent, all under the same invoiceCustomFieldId 1465, and
                // each one is told apart by its keyTag.
                System.Collections.Generic.List<Parse.Core.Models.Metadata> metadata = new System.Collections.Generic.List<Parse.Core.Models.Metadata>();
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "quantityBoxs", stringValue = "", valueType = "text", keyLabel = "Số lượng thùng" });
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "shipper", stringValue = invoice.DeliveryId, valueType = "text", keyLabel = "Nhân viên giao hàng" });
                // Only this entry uses dateValue and valueType "date". It is left empty when
                // ArisingDate is DateTime.MinValue, and otherwise holds the same Unix-time
                // conversion used for the issued date, applied to the unshifted date.
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "privateDate", dateValue = invoice.ArisingDate != System.DateTime.MinValue ? Parse.Core.Utils.NumberUtil.ConvertToUnixTime(invoice.ArisingDate).ToString() : "", valueType = "date", keyLabel = "Ngày in" });
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "salesman", stringValue = invoice.StaffId, valueType = "text", keyLabel = "Nhân viên bán hàng" });
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "privateNo", stringValue = invoice.FolioNo, valueType = "text", keyLabel = "Số nội bộ" });
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "quantityItems", stringValue = invoice.Quantity.ToString(), valueType = "text", keyLabel = "Số mặt hàng" });
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "weight", stringValue = invoice.Weight.ToString(), valueType = "text", keyLabel = "Khối lượng" });
                metadata.Add(new Parse.Core.Models.Metadata { invoiceCustomFieldId = 1465, keyTag = "tranAddress", stringValue = invoice.CusDeliveryAddress, valueType = "text", keyLabel = "Địa chỉ giao dịch" });
                Parse.Core.Models.InvoiceModels model = new Parse.Core.Models.InvoiceModels();
                model.generalInvoiceInfo = generalInfo;
                model.buyerInfo = buyerInfo;
                model.sellerInfo = sellerInfo;
                model.itemInfo = items;
                model.summarizeInfo = summarizeInfo;
                model.metadata = metadata;
                // There is a single payment entry whose name is the same value as paymentType.
                System.Collections.Generic.List<Parse.Core.Models.Payment> payments = new System.Collections.Generic.List<Parse.Core.Models.Payment>();
                payments.Add(new Parse.Core.Models.Payment { paymentMethodName = paymentMethod });
                model.payments = payments;
                // There is one breakdown at the invoice-level VAT rate, covering the whole invoice
                // Total and VATAmount. Products at other rates are not split out here.
                model.taxBreakdowns = new System.Collections.Generic.List<Parse.Core.Models.TaxBreakdown>();
                model.taxBreakdowns.Add(new Parse.Core.Models.TaxBreakdown { taxPercentage = (decimal)invoice.VATRate, taxableAmount = invoice.Total, taxAmount = invoice.VATAmount });
                result.Add(model);
            }
            return result;
        }
    }
}
