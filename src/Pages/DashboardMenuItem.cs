/*
 * Menu entry data: an integer id, a title, and a colour held as a string.
 */
namespace LormeLin.Pages
{
    public class DashboardMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Colour { get; set; }
    }
}
