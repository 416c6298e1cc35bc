// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Swagger): only the members that src/ uses.
using System;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ixdalin.Ace.Hosting.Swagger
{
    /// <summary>
    /// Gives every enum parameter (nullable or not) AutoRest's x-ms-enum extension.
    /// </summary>
    public class AutoRestParameterFilter : IParameterFilter
    {
        public void Apply(OpenApiParameter parameter, ParameterFilterContext context)
        {
            var type = context.ApiParameterDescription?.Type ?? context.ParameterInfo?.ParameterType;
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (type != null && type.IsEnum)
            {
                parameter.Extensions["x-ms-enum"] = AutoRestEnumExtension.Create(type);
            }
        }
    }

    internal static class AutoRestEnumExtension
    {
        /// <summary>The x-ms-enum value for an enum type: its name, generated as a closed enum.</summary>
        public static OpenApiObject Create(Type enumType)
        {
            return new OpenApiObject
            {
                ["name"] = new OpenApiString(enumType.Name),
                ["modelAsString"] = new OpenApiBoolean(false)
            };
        }
    }
}
