using System;

namespace prireNo.Models.CertificateLibrary
{
    public class CertificateListItemDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Thumbprint { get; set; }
        public DateTimeOffset NotAfter { get; set; }
        public string Subject { get; set; }
        public string? AvailableInEnvironments { get; set; }
        public DateTimeOffset? ArchivedOn { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
    }

    public class CertificateDetailDto : CertificateListItemDto
    {
        public string? Description { get; set; }
        public CertificateMetadata? Metadata { get; set; }
    }

    public class CertificateUpdateModel
    {
        public string Name { get; set; }
        public string? Description { get; set; }
        public string? AvailableInEnvironments { get; set; }
    }
}
