/*
 * Describes one identification result: the matched person, a float bounding box, a score and the
 * image it came from. The person, box edges and score carry explicit JSON names.
 */
using System.Drawing;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    /// <summary>
    /// identified person information
    /// </summary>
    public class IdentifiedPersonView
    {
        [JsonProperty("person")]
        public Person Person { get; set; }
        [JsonProperty("top")]
        public float Top { get; set; }
        [JsonProperty("bottom")]
        public float Bottom { get; set; }        
        [JsonProperty("left")]
        public float Left { get; set; }
        [JsonProperty("right")]
        public float Right { get; set; }
        [JsonProperty("score")]
        public int Score { get; set; }
        
        public Bitmap IdentifiedImage { get; set; }
        public System.Drawing.Rectangle ImageRectangle { get; set; }

        /// <summary>
        /// A result counts as identified exactly when a Person is attached; null means no match.
        /// </summary>
        public bool IsIdentified => this.Person != null;
        public bool IsAutomaticallyFaceIdentified { get; set; }
        
    }
}
