/*
 * Plain data class holding an id, full name, user name and password.
 */
namespace Dalmelix.Models
{
    public class admin
    {
        public int Id { get; set; }
        public string full_name { get; set; }
        public string user_name { get; set; }
        public string password { get; set; }
    }
}
