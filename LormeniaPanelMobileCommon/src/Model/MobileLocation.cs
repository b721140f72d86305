/*
 * Carries one location's fields as plain get/set properties with no checks or logic; it holds both
 * an int LocId and a string Id, and no code here links the two.
 */
namespace Lormenia.Panel.Mobile.Common.Model
{
    public class MobileLocation
    {
        public int LocId { get; set; }
        public int ListId { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public int Radius { get; set; }
        public string Uuid { get; set; }
        public string SurveyId { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public string Id { get; set; }
    }
}
