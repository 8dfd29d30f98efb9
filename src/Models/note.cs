/*
 * Note entity with a subject, a message and a nullable retailerId next to a retailer navigation
 * property.
 */
namespace Dalmelix.Models
{
    using System;
    
    public class note
    {
        public int Id { get; set; }
        public string subject { get; set; }
        public string message { get; set; }
        public Nullable<int> retailerId { get; set; }
    
        public virtual retailer retailer { get; set; }
    }
}
