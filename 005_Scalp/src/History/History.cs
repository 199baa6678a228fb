/*
 * Loads and saves a ScalpView's code settings and volume items as XML through XMLHistory, with one
 * file name constant per list. Load adds the stored code items to the view's existing CodeItems
 * but replaces VolItems outright. Save writes both back under the same names.
 */
namespace History
{
    class History
    {
        private Scalp.ScalpView scalpView;

        public History(Scalp.ScalpView scalpView)
        {
            this.scalpView = scalpView;
        }

        public void Load()
        {
            scalpView.CodeItems.AddRange(GetCodeList());
            scalpView.VolItems = GetVolItems();
        }

        private ScalpIxmevio.Models.VolumeItems GetVolItems()
        {
            // The explicit cast throws if the stored object is not a VolumeItems.
            return (ScalpIxmevio.Models.VolumeItems) XMLHistory.GetXmlData(XMLHistory.FILENAME_VOLUMELIST);
        }

        private ScalpIxmevio.Models.CodeSettingsItems GetCodeList()
        {
            return (ScalpIxmevio.Models.CodeSettingsItems) XMLHistory.GetXmlData(XMLHistory.FILENAME_CODELIST);
        }

        public void Save()
        {
            SetCodeList(scalpView.CodeItems);
            SetVolList(scalpView.VolItems);
        }

        private void SetVolList(ScalpIxmevio.Models.VolumeItems volumeItems)
        {
            XMLHistory.SetXmlData(XMLHistory.FILENAME_VOLUMELIST, volumeItems);
        }

        private void SetCodeList(ScalpIxmevio.Models.CodeSettingsItems list)
        {
            XMLHistory.SetXmlData(XMLHistory.FILENAME_CODELIST, list);
        }
    }    
}
