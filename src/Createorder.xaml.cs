using System;
using System.Collections.Generic;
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
                Source = datas;
                ShopType = type;
                // Each shop order becomes one grid row, in source order.
                var temp = new List<WedoLogisticsOrderLDO>();
                foreach (var item in Source)
                {
                    var ldo = new WedoLogisticsOrderLDO(Order2ToOrderLDO.OrderToOrderLDO(item));
                    temp.Add(ldo);
                }
                Datas = new ReadOnlyCollection<WedoLogisticsOrderLDO>(temp);
            }

            public ReadOnlyCollection<WedoLogisticsOrderLDO> Datas { get; private set; }

            public ShopType ShopType { get; private set; }

            //shop订单
            public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
        }

        #endregion
        private readonly WedoViewModel _viewModel;
        //WEDO渠道，映射渠道时使用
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
            // The stored account is used only when it has exactly two fields, name then secret
            // key. Otherwise Helper.Account keeps whatever it already held.
            if (readAccountInfo!=null&&readAccountInfo.Length==2)
            {
                Helper.Account = new LogisticsAccountLDO();
                Helper.Account.Name = readAccountInfo[0];
                Helper.Account.SecretKey = readAccountInfo[1];
            }

            // Helper.Account is read here, after the block above may replace it. Channels are
            // fetched in the background and the result arrives in ReadShippingWaysCallback.
            ThreadProxy.Execute<LogisticsAccountLDO, IList<LogisticsChannelLDO>>(LogisticsApi.CreateLogisticsService(LogisticsCompanyLDO.WEDO, false).GetChannels, Helper.Account, ReadShippingWaysCallback, null);
        }

        void ReadShippingWaysCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                // Setting DialogResult closes the modal window, and being non-null it skips the
                // close confirmation in OnClosing.
                DialogResult = false;
                MessageBoxHelper.ShowDialogMessage(result.Error.Message, null);
                return;
            }
            _channels = (IList<LogisticsChannelLDO>)result.Result;
        }

        /// <summary>以模态方式显示窗体（同步）。</summary>
        /// <returns></returns>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas,ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                // A null or false dialog result both come back as false.
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            // Called off the UI thread, this re-enters ShowDialog on the dispatcher, where
            // IsUIThread is true, so the window is always created and shown on the UI thread.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        bool Verify()
        {
            var validationResult = _viewModel.Datas[0].Error;
            if (string.IsNullOrEmpty(validationResult))
                return true;
            MessageBoxHelper.ShowMessage(validationResult);
            return false;
        }

        

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {

        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Verify())
            {
                MessageBoxHelper.Confirm(Confirms.SubmitAllItems);
            }
        }

        
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // Result must be a boxed bool. A null value makes this cast throw.
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            MessageBoxHelper.Confirm(Confirms.RemoveSubmitted);
        }

        
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {

        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // A null DialogResult means the window is closing without a result, such as from Exit
            // or the title bar, so the user must confirm. Once a result is set, the window closes
            // without asking.
            if (DialogResult == null && !MessageBoxHelper.Confirm(Confirms.CloseWindow))
            {
                e.Cancel = true;
            }
        }
    }
}
