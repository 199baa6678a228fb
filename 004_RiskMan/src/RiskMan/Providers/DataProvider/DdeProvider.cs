/*
 * Starts and stops the DDE server that feeds the table channels. Connect creates the server under
 * cfg.DdeServer, binds each channel object to its topic name from cfg, registers it and sets
 * IsConnected. Disconnect releases the server if one exists.
 */
using RiskMan.Config;
using RiskMan.Providers.Channels;
using XlDde;

namespace RiskMan.Providers
{
    public class DdeProvider
    {
        private XlDdeServer _server;
        public bool IsConnected;

        public void Connect()
        {
            _server = new XlDdeServer(cfg.DdeServer);
            _server.AddChannel(cfg.DdeChannelCurrentList, new DDEChannelCurrentList());
            _server.AddChannel(cfg.DdeChannelDealsList, new DDEChannelDealList());

            _server.AddChannel(cfg.DdeChannelLimiteToEmitent,
                new DDEChannelTableLimiteByEmitent());
            _server.AddChannel(cfg.DdeChannelPositionToClientAccount,
                new DDEChannelPositionToClientAccount());
            _server.AddChannel(cfg.DdeChannelStopOrders, new DDEChannelStopOrderList());
            _server.AddChannel(cfg.DdeChannelOrders, new DDEChannelOrderList());
            _server.AddChannel(cfg.DdeChannelLimiteByAccount, new DDEChannelLimiteByAccount());
            _server.AddChannel(cfg.DdeChannelportfel, new DDEChannelPortfel());
            _server.AddChannel(cfg.DdeLimeiteByCash, new DDEChannelMoneySredstva());

            // Register comes after every AddChannel, so all topics are bound before the server
            // starts accepting data.
            _server.Register();

            IsConnected = true;
        }

        public void Disconnect()
        {
            // The null check makes repeated calls, or a call before Connect, do nothing; the
            // server is unregistered, disconnected and disposed in that order, then dropped.
            if (_server != null)
            {
                _server.Unregister();
                _server.Disconnect();
                _server.Dispose();
                _server = null;
                IsConnected = false;
            }
        }
    }
}
