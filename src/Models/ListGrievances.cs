/*
 * Describes one grievance row for list display: text fields from the data, plus a Color, an image
 * and a visibility flag used by the row's view.
 */
using Xamarin.Forms;

namespace LormeLin.Models
{
    public class ListGrievances
    {
        public string gid { get; set; }
        public string date { get; set; }
        public string grievanceDetails { get; set; }
        public string authname { get; set; }
        public string status { get; set; }
        private Color _theColor;
        /// <summary>
        /// Plain wrapper over _theColor; the class raises no change notification, so a bound view
        /// does not see a later change to this or any other property.
        /// </summary>
        public Color statusColor
        {
            get
            {
                return _theColor;
            }
            set
            {
                _theColor = value;
            }
        }
        public string rating { get; set; }
        public string grievanceType { get; set; }
        public string category { get; set; }
        public string btnID { get; set; }
        public ImageSource attachment { get; set; }
        public bool visibility { get; set; }
    }
    
       
}
