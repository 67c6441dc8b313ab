using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>Whether each kind of sale is numbered on its own, and the next numbers.</summary>
    public class UISalesNumbering : UIObject<IUISalesNumbering>, IUISalesNumbering
    {
        private bool _useSeparateNumbering;

        public UISalesNumbering()
        {
            BusinessObject = this;
        }

        public bool UseSeparateNumbering
        {
            get { return _useSeparateNumbering; }
            set
            {
                _useSeparateNumbering = value;
                // The value the controller builds the record with, before the record has its session, is the stored one, no change of it.
                if (Context != null)
                {
                    OnPropertyChanged(nameof(UseSeparateNumbering));
                }
            }
        }

        public List<UISalesSequence> Sequences { get; set; } = new List<UISalesSequence>();
    }
}
