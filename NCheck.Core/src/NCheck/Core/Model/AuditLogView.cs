/*
 * Display shape of an audit entry: timestamps are preformatted strings, and there is no key or
 * before/after snapshot.
 */
namespace NCheck.Core.Model
{
    public class AuditLogView
    {
        public string Username { get; set; }

        public AuditAction AuditAction { get; set; }

        public string Description { get; set; }

        public string CreatedAt { get; set; }

        public string ModifiedAt { get; set; }
    }
}
