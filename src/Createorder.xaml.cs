/*
 * A modal WPF dialog that turns shop orders into WEDO logistics rows and lets the user edit,
 * reset, remove, map channels for and submit them to obtain tracking numbers. The view model
 * converts each source order and republishes a new read-only list whenever rows change, raising
 * Datas so the bound view refreshes. The constructor loads saved account details into the shared
 * Helper.Account, then fetches shipping channels in the background. Submissions run CreateOrders
 * through ThreadProxy, and DefaultCallback republishes the rows and offers to drop those already
 * submitted. The dialog result becomes true only once every row has been submitted and removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.LogisticsDock;
using System.Collections.ObjectModel;

namespace JSON.GTA.LogisticsUnit
{
    ///<summary>
    /// CreateOrder.xaml 的交互逻辑
    ///</summary>
    public partial class CreateOrder
    {
        #region ViewModel

        /// <summary>
        /// Holds the unchanged shop orders in Source and the editable rows built from them in
        /// Datas, so a reset can rebuild rows from the originals.
        /// </summary>
        private class WedoViewModel : INotifyPropertyChanged
        {
            private PropertyChangedEventHandler _propertyChanged;
            private readonly CreateOrder _owner;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public WedoViewModel(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                this._owner = owner;
                // Source must be set before Load runs, because Load reads it to build the rows.
                Source = datas;
                ShopType = type;
                Load();
            }

            /// <summary>
            /// Rebuilds every row from Source, discarding all edits and any tracking numbers
            /// already assigned.
            /// </summary>
            public void Load()
            {
                var temp = new List<WedoLogisticsOrderLDO>();
                foreach (var item in Source)
                {
                    temp.Add(new WedoLogisticsOrderLDO(Order2ToOrderLDO.OrderToOrderLDO(item)));
                }
                Publish(temp);
            }

            /// <summary>
            /// Even republishing the same rows hands the view a new collection and raises Datas,
            /// which is how the callbacks push in-place changes such as tracking numbers or channel
            /// codes to the screen.
            /// </summary>
            public void Publish(IEnumerable<WedoLogisticsOrderLDO> rows)
            {
                Datas = new ReadOnlyCollection<WedoLogisticsOrderLDO>(rows.ToList());
                OnPropertyChanged("Datas");
            }

            public ReadOnlyCollection<WedoLogisticsOrderLDO> Datas { get; private set; }

            public ShopType ShopType { get; private set; }

            //shop订单
            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
        }

        #endregion
        private readonly WedoViewModel _viewModel;
        //for 映射渠道
        private IList<LogisticsChannelLDO> _channels = new List<LogisticsChannelLDO>();
        public CreateOrder()
        {
            InitializeComponent();
        }

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModel = new WedoViewModel(this, datas, type);
            
            //初始物流公司账户信息
            var readAccountInfo = Helper.ReadAccountInfo(LogisticsCompany.WEDO);
            // The saved account must have exactly two parts, name then secret key; otherwise
            // Helper.Account is left as it was.
            if (readAccountInfo!=null&&readAccountInfo.Length==2)
            {
                Helper.Account = new LogisticsAccountLDO();
                Helper.Account.Name = readAccountInfo[0];
                Helper.Account.SecretKey = readAccountInfo[1];
            }

            // Channels are fetched in the background with Helper.Account, so the account has to be
            // set up first; the result arrives in ReadShippingWaysCallback.
            ThreadProxy.Execute<LogisticsAccountLDO, IList<LogisticsChannelLDO>>(LogisticsApi.CreateLogisticsService(LogisticsCompanyLDO.WEDO, false).GetChannels, Helper.Account, ReadShippingWaysCallback, null);
        }

        void ReadShippingWaysCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                // A failed channel fetch ends the dialog with a false result.
                DialogResult = false;
                MessageBoxHelper.ShowDialogMessage(result.Error.Message, null);
                return;
            }
            // Until this succeeds, _channels stays empty and channel mapping changes nothing.
            _channels = (IList<LogisticsChannelLDO>)result.Result;
        }

        /// <summary>以模态方式显示窗体（同步）。</summary>
        /// <returns></returns>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas,ShopType type)
        {
            // Calls from other threads are marshalled to the UI thread by invoking this same
            // method through the dispatcher, which then takes this branch.
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        bool Verify(IEnumerable<WedoLogisticsOrderLDO> rows)
        {
            // Only the first non-empty error is shown; for example, errors "", "Weight missing",
            // "No address" report only "Weight missing". An empty set of rows passes.
            var validationResult = rows.Select(d => d.Error).FirstOrDefault(error => error.Length > 0);
            if (string.IsNullOrEmpty(validationResult))
                return true;
            MessageBoxHelper.ShowMessage(validationResult);
            return false;
        }

        

        static WedoLogisticsOrderLDO RowOf(object sender)
        {
            // Row buttons get their row through the DataContext inherited from the item template.
            return (WedoLogisticsOrderLDO)((FrameworkElement)sender).DataContext;
        }

        //runs on the thread pool: creates the rows without a tracking number at WEDO
        static bool CreateOrders(IList<WedoLogisticsOrderLDO> rows)
        {
            var service = LogisticsApi.CreateLogisticsService(LogisticsCompanyLDO.WEDO, false);
            // Rows that already have a tracking number are skipped, so a resubmit after a partial
            // failure does not create them again; an exception stops the loop, and rows done
            // before it keep their numbers.
            foreach (var row in rows.Where(d => string.IsNullOrEmpty(d.TrackingNo)))
            {
                row.TrackingNo = service.CreateOrder(Helper.Account, row.Order);
            }
            return true;
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            var rows = new[] { RowOf(sender) };
            if (Verify(rows))
            {
                ThreadProxy.Execute(CreateOrders, rows, DefaultCallback, null);
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs before the confirmation, so invalid rows never reach the prompt.
            if (Verify(_viewModel.Datas) && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                ThreadProxy.Execute(CreateOrders, _viewModel.Datas, DefaultCallback, null);
            }
        }

        
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Republishing comes before the error check so tracking numbers obtained before a
            // failure still show.
            _viewModel.Publish(_viewModel.Datas);
            if (result.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(result.Error.Message, null);
                return;
            }
            if ((bool)result.Result)
            {
                RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // Keeps only rows still without a tracking number; when none remain, the dialog
                // closes with a true result.
                _viewModel.Publish(_viewModel.Datas.Where(d => string.IsNullOrEmpty(d.TrackingNo)));
                if (_viewModel.Datas.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            // Rows are compared by reference, so only the clicked row is removed.
            _viewModel.Publish(_viewModel.Datas.Where(d => d != RowOf(sender)));
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            var row = RowOf(sender);
            // The original order is found by OrderNo and rebuilt in place of the clicked row,
            // keeping its position.
            var order = _viewModel.Source.First(o => o.OrderNo == row.Order.OrderNo);
            _viewModel.Publish(_viewModel.Datas.Select(d => d == row ? new WedoLogisticsOrderLDO(Order2ToOrderLDO.OrderToOrderLDO(order)) : d));
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            foreach (var row in _viewModel.Datas)
            {
                // Channels match only on exact name equality; rows without a match keep their
                // current ChannelCode.
                var channel = _channels.FirstOrDefault(c => c.Name == row.Order.ShippingWay);
                if (channel != null)
                {
                    row.Order.ChannelCode = channel.Code;
                }
            }
            _viewModel.Publish(_viewModel.Datas);
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Load();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // DialogResult is still null only when the user is closing the window; setting it
            // closes the window without this prompt.
            if (DialogResult == null && !MessageBoxHelper.Confirm(Confirms.CloseWindow))
            {
                e.Cancel = true;
            }
        }
    }
}
