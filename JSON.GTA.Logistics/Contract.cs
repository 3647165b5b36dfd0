/*
 * Shared contract types: shop and logistics company enums and the plain shop order that logistics
 * orders extend.
 */
namespace JSON.GTA.API.Contract
{
    public enum ShopType { Taobao, JD, Amazon }

    public enum LogisticsCompany { WEDO }

    //shop订单
    public class LogisticsOrder2
    {
        public string OrderNo { get; set; }
        public string Receiver { get; set; }
        public string Address { get; set; }
        public string ShippingWay { get; set; }
    }
}
