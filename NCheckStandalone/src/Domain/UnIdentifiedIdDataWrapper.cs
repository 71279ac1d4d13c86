/*
 * Wraps an unidentified capture record for display in a bindable list. It holds the record and a
 * selection flag, and derives a picture and a formatted time from the record each time they are
 * read.
 */
namespace NCheckStandalone.Domain
{
    public class UnIdentifiedIdDataWrapper : Prism.Mvvm.BindableBase
    {

        private NCheck.Core.Model.UnIdentifiedIdData _unIdentifiedIdData;
        public NCheck.Core.Model.UnIdentifiedIdData UnIdentifiedIdData
        {
            get { return _unIdentifiedIdData; }
            // ImageData and DataTime have no setters of their own, so replacing the record raises
            // their change notifications here and bound views refresh both.
            set { SetProperty(ref _unIdentifiedIdData, value); RaisePropertyChanged("ImageData"); RaisePropertyChanged("DataTime"); }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        public System.Drawing.Bitmap ImageData
        {
            get
            {
                // Every read decodes RawData into a new Bitmap, and a missing record gives null.
                // RawData that is not a valid image makes Image.FromStream throw.
                if (UnIdentifiedIdData != null)
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream(UnIdentifiedIdData.RawData))
                    {
                        using (System.Drawing.Image decoded = System.Drawing.Image.FromStream(ms))
                        {
                            System.Drawing.Bitmap img = new System.Drawing.Bitmap(decoded);
                            return img;
                        }
                    }

                }
                return null;
            }
        }

        public string DataTime
        {
            get
            {
                if (UnIdentifiedIdData != null && UnIdentifiedIdData.UnIdentifiedEventLog != null)
                {
                    // The format uses a four-digit year, a 24-hour clock and no fractional
                    // seconds; for example, 3:05:09 PM on the second day of the first month shows
                    // the date part as -01-02 and the time as 15:05:09.
                    return UnIdentifiedIdData.UnIdentifiedEventLog.timeLocal.ToString("yyyy-MM-dd HH:mm:ss");
                }

                // Returns an empty string rather than null when the record or its event log is
                // missing.
                return "";
            }
        }
    }
}
