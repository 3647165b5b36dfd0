/*
 * Turns shop orders into logistics orders and wraps each in a row that carries its tracking number
 * and a message naming the first required field left empty.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;

namespace JSON.LogisticsDock
{
    public static class Order2ToOrderLDO
    {
        public static LogisticsOrderLDO OrderToOrderLDO(LogisticsOrder2 order)
        {
            // ChannelCode is not copied, so a fresh row's Error reports the missing channel.
            return new LogisticsOrderLDO { OrderNo = order.OrderNo, Receiver = order.Receiver, Address = order.Address, ShippingWay = order.ShippingWay };
        }
    }

    public class WedoLogisticsOrderLDO
    {
        public WedoLogisticsOrderLDO(LogisticsOrderLDO order)
        {
            Order = order;
        }

        public LogisticsOrderLDO Order { get; private set; }
        public string TrackingNo { get; set; }

        //the first field left empty, else empty
        public string Error
        {
            get
            {
                // Checked in the order receiver, address, channel; null and empty count alike, and
                // only the first empty field is named.
                var empty = string.IsNullOrEmpty(Order.Receiver) ? "收件人" : string.IsNullOrEmpty(Order.Address) ? "地址" : string.IsNullOrEmpty(Order.ChannelCode) ? "渠道" : null;
                return empty == null ? string.Empty : Order.OrderNo + "：" + empty + "不能为空";
            }
        }
    }
}
