/*
 * Database entity that records one audited action, keeping who did it, a description and optional
 * before and after snapshots. The full constructor fills every field except the key. The empty
 * constructor leaves all properties at their defaults.
 */
namespace NCheck.Core.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class AuditLog
    {
        public AuditLog()
        {
        }

        public AuditLog(AuditAction action, string description, string user, string beforeAction, string afterAction)
        {
            Username = user;
            AuditAction = action;
            Description = description;
            // Both timestamps use local time, each from its own read of the clock.
            CreatedAt = DateTime.Now;
            ModifiedAt = DateTime.Now;
            BeforeAction = beforeAction;
            AfterAction = afterAction;
        }

        /// <summary>
        /// The database assigns this key when the row is inserted.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long AuditLogId { get; set; }

        [Required]
        public string Username { get; set; }

        [Required]
        public AuditAction AuditAction { get; set; }

        public string BeforeAction { get; set; }

        public string AfterAction { get; set; }

        public string Description { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ModifiedAt { get; set; }
    }
}
