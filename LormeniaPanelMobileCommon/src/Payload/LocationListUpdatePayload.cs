/*
 * Payload that carries only the integer id of a location list.
 */
namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class LocationListUpdatePayload
    {
        public int LocationListId { get; set; }
    }
}
