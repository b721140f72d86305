/*
 * Immutable pairing of a native alert with its track type. Each instance is stamped with a fresh
 * GUID at construction, so AlertBatchService can tell items apart even when two of them wrap the
 * same alert.
 */
namespace CoreLibrary.App.AlertTrack
{
    public class AlertTrackItem
    {
        public INativeAlert Alert
        {
            get { return _alert; }
        }

        public AlertTrackType TrackType
        {
            get { return _type; }
        }

        public System.Guid Id
        {
            get { return _id; }
        }

        private INativeAlert _alert;
        private AlertTrackType _type;
        private System.Guid _id;

        public AlertTrackItem(INativeAlert alert, AlertTrackType type)
        {
            _alert = alert;
            _type = type;
            _id = System.Guid.NewGuid();
        }
    }
}
