/*
 * Plain property bag with no logic, holding one security's current market parameters: Seccode and
 * Classcode, Accurasy, price step and bounds, last and close prices, QUANTITY, GOSell and GOBuy.
 */
namespace RiskMan.Models
{
    public class CurrentParamModel
    {
        public string Seccode { get; set; }
        public string Classcode { get; set; }
        public int Accurasy { get; set; }
        public double StepPrice { get; set; }
        public double MaxPrice { get; set; }
        public double MinPrice { get; set; }
        public double LastPrice { get; set; }
        public int QUANTITY { get; set; }
        public double ClosePrice { get; set; }
        public double GOSell { get; set; }
        public double GOBuy { get; set; }
    }
}
