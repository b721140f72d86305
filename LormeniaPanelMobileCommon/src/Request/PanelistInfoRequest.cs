/*
 * Request that carries only an AdId string, set after construction.
 */
namespace Lormenia.Panel.Mobile.Common.Request
{
    public class PanelistInfoRequest
    {
        public PanelistInfoRequest(){ }

        public string AdId { get; set; }
    }
}
