/*
 * Pairs an uploaded package file with a flag for overwriting an existing package.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace prireNo.Models.Packages
{
    public class PackageModel
    {
        public bool OverWriteExisting { get; set; }
        public IFormFile PackageFile { get; set; }
    }
}
