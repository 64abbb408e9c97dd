// Stand-in for TCQuoteWrapperAPILib.TCQuoteAPIEx (the quote COM server's client object): the topic
// unsubscription the position report's reload sends. Topics reach the platform's other programs;
// there are none here, so, like TopicPublish, it reaches nobody.
namespace TCQuoteWrapperAPILib
{
    public partial class TCQuoteAPIEx
    {
        public int TopicUnsubscribe(string topic, string data)
        {
            return 0;
        }
    }
}
