/*
 * Hosts a DDE server with named channels. Connect creates an XlDdeServer under the name from
 * settings and attaches nine channel objects under their topic names, seven taken from settings
 * and two fixed. It then registers the server and only after that sets isConnected. Disconnect
 * releases the server in the order Unregister, Disconnect, Dispose and clears the field, so a
 * second call, or a call before Connect, does nothing.
 */
using XlDde;
using RiskMan.Providers.Channels;

namespace TheControllerRisk.Providers
{
    public class DDEProvider
    {
        RiskMan.DataClass.Data data;
        public DDEProvider(RiskMan.DataClass.Data data)
        {
            this.data = data;
        }
        public bool isConnected = false;
        public void Connect()
        {
            _server = new XlDdeServer(Settings.cfg.DDE_SERVER);
            _server.AddChannel(Settings.cfg.CURRENT_LIST_CHANNEL, new DDEChannelCurrentList());
            _server.AddChannel(Settings.cfg.DEALS_LIST_CHANNEL, new DDEChannelDealList());
            _server.AddChannel(Settings.cfg.TABLE_LIMITE_TO_EMITENT, new DDEChannelTableLimiteByEmitent());
            _server.AddChannel(Settings.cfg.POSITION_TO_CLIENT_ACCOUNT_CHANNEL, new DDEChannelPositionToClientAccount());
            _server.AddChannel(Settings.cfg.STOP_ORDER_CHANNEL, new RiskMan.Providers.DDEChannelStopOrderList());
            _server.AddChannel(Settings.cfg.LINKED_ORDER_CHANNEl, new DDEChannelOrderList());
            _server.AddChannel(Settings.cfg.LIMITE_BY_ACCOUNT, new DDEChannelLimiteByAccount());
            // These two topic names are fixed strings, not settings, so a DDE client must use
            // exactly these names.
            _server.AddChannel("portfel", new DDEChannelPortfel());
            _server.AddChannel("limitebymoneysredstvam", new DDEChannelMoneySredstva());
            
            
            // isConnected is set only if Register returns without throwing.
            _server.Register();
            isConnected = true;
        }
        XlDdeServer _server;
        public void Disconnect()
        {
            if (_server!= null)
            {
                _server.Unregister();
                _server.Disconnect();
                _server.Dispose();
                _server = null;
                isConnected = false;
            }
        }
    }
}
