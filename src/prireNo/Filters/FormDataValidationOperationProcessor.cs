using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using NJsonSchema;
using NSwag.Generation.Processors;
using NSwag.Generation.Processors.Contexts;

namespace prireNo.Filters
{
    /// <summary>
    /// Merges DataAnnotations validation constraints from [FromForm] parameter models
    /// into the OpenAPI multipart/form-data schema.
    ///
    /// Without this, the schema for form-data request bodies has no maxLength,
    /// required, or other validation constraints, causing the Blazor form to
    /// send un-validated fields that fail server-side ModelState validation.
    /// </summary>
    public class FormDataValidationOperationProcessor : IOperationProcessor
    {
        public bool Process(OperationProcessorContext context)
        {
            foreach (var parameter in context.MethodInfo.GetParameters())
            {
                // Only process [FromForm] parameters
                var isFromForm = parameter.CustomAttributes.Any(a =>
                    a.AttributeType.FullName == "Microsoft.AspNetCore.Mvc.FromFormAttribute");

                // Matching is by full type name, so a same-named attribute from another namespace
                // is not treated as [FromForm].
                if (!isFromForm)
                    continue;

                var modelType = parameter.ParameterType;
                var requestBody = context.OperationDescription.Operation.RequestBody;
                // Operations with no request body, or no multipart/form-data body, are left
                // untouched.
                if (requestBody?.Content == null)
                    continue;

                if (!requestBody.Content.TryGetValue("multipart/form-data", out var mediaType))
                    continue;

                var schema = mediaType.Schema;
                if (schema?.Properties == null)
                    continue;

                // Merge DataAnnotations from each property on the model
                var modelProperties = modelType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var prop in modelProperties)
                {
                    // Schema keys can differ in casing from CLR property names ("name" vs "Name").
                    // So match case-insensitively, then use the schema's own key for every later
                    // lookup.
                    var propName = schema.Properties.Keys.FirstOrDefault(k =>
                        k.Equals(prop.Name, StringComparison.OrdinalIgnoreCase));
                    // Properties missing from the generated schema are skipped, not added.
                    if (propName == null)
                        continue;

                    var schemaProp = schema.Properties[propName];

                    // MaxLength → maxLength
                    var maxLengthAttr = prop.GetCustomAttribute<MaxLengthAttribute>();
                    if (maxLengthAttr != null)
                        schemaProp.MaxLength = maxLengthAttr.Length;

                    // MinLength → minLength
                    var minLengthAttr = prop.GetCustomAttribute<MinLengthAttribute>();
                    if (minLengthAttr != null)
                        schemaProp.MinLength = minLengthAttr.Length;

                    // StringLength → maxLength (if not already set by MaxLength)
                    var stringLengthAttr = prop.GetCustomAttribute<StringLengthAttribute>();
                    if (stringLengthAttr != null)
                    {
                        // MaxLength was applied first, so it wins and StringLength only fills
                        // gaps. For example, [MaxLength(50)] with [StringLength(100)] gives
                        // maxLength 50.
                        if (schemaProp.MaxLength == null)
                            schemaProp.MaxLength = stringLengthAttr.MaximumLength;
                        // A MinimumLength of 0 is the attribute default and adds no constraint.
                        if (stringLengthAttr.MinimumLength > 0 && schemaProp.MinLength == null)
                            schemaProp.MinLength = stringLengthAttr.MinimumLength;
                    }

                    // Required → required
                    var requiredAttr = prop.GetCustomAttribute<RequiredAttribute>();
                    // The Contains check keeps the required list free of duplicates when the
                    // generator has already marked the property as required.
                    if (requiredAttr != null && !schema.RequiredProperties.Contains(propName))
                        schema.RequiredProperties.Add(propName);
                }
            }

            // Always returns true, so this processor never drops an operation from the document.
            return true;
        }
    }
}
