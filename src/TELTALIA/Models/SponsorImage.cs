namespace TELTALIA.Models
{
    /// <summary>
    /// A sponsor's image of a portal, shown at a place of the PDF named by Location ("1", "2_1", ...).
    /// </summary>
    public class SponsorImage
    {
        public int PortalId { get; set; }

        public string Location { get; set; }

        public string Name { get; set; }

        public long Updated { get; set; }
    }
}
