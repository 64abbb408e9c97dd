// Stand-in for TCQuoteAdvAPILib.QuoteAdvAPI, the client object of the platform's advanced-quote COM
// server (the Greeks engine); the server is not rebuilt here. Greeks options are kept in memory per
// Greeks id and product type, and the engine state is a flag.
using System.Collections.Generic;

namespace TCQuoteAdvAPILib
{
    public delegate void _IQuoteAdvAPIEvents_OnCommandMsgEventHandler(int MsgType, int MsgCode, string MsgString);
    public delegate void _IQuoteAdvAPIEvents_OnGreeksListUpadteEventHandler(string GreeksList);

    public partial class QuoteAdvAPI
    {
        public event _IQuoteAdvAPIEvents_OnCommandMsgEventHandler OnCommandMsg;
        public event _IQuoteAdvAPIEvents_OnGreeksListUpadteEventHandler OnGreeksListUpadte;

        readonly object gate = new object();
        readonly Dictionary<string, GreeksParameters> options = new Dictionary<string, GreeksParameters>();

        public bool EngineRunning { get; private set; }

        public int Connect() => 1;
        public void Disconnect() => EngineRunning = false;
        public void StartGreekEngine() => EngineRunning = true;
        public void StopGreekEngine() => EngineRunning = false;

        public void SetGreeksOptions(string greeksID, int productType, GreeksParameters parameters)
        {
            lock (gate) options[greeksID + "/" + productType] = parameters.Clone();
        }

        /// <summary>Fills parameters with the stored options (left as they are when none are stored).</summary>
        public void GetGreeksOptions(string greeksID, int productType, GreeksParameters parameters)
        {
            lock (gate)
                if (options.TryGetValue(greeksID + "/" + productType, out GreeksParameters p))
                    p.CopyTo(parameters);
        }

        /// <summary>Server side of the stand-in: announces the Greeks services ("id,broker;id,broker").</summary>
        public void RaiseGreeksList(string greeksList) => OnGreeksListUpadte?.Invoke(greeksList);
        public void RaiseCommandMsg(int msgType, int msgCode, string msg) => OnCommandMsg?.Invoke(msgType, msgCode, msg);
    }

    public partial class GreeksParameters
    {
        public string GreeksName { get; set; } = "";
        public int Model { get; set; }
        public int UnderlyingType { get; set; }
        public int AveragedVolatility { get; set; }
        public int VolatilityForCalculation { get; set; }
        /// <summary>Interest rate scaled by 10^10.</summary>
        public long InterestRate { get; set; }

        public GreeksParameters Clone() => (GreeksParameters)MemberwiseClone();

        public void CopyTo(GreeksParameters p)
        {
            p.GreeksName = GreeksName; p.Model = Model; p.UnderlyingType = UnderlyingType;
            p.AveragedVolatility = AveragedVolatility; p.VolatilityForCalculation = VolatilityForCalculation; p.InterestRate = InterestRate;
        }
    }
}
