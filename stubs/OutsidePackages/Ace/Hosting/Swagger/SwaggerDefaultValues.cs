// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Swagger): only the members that src/ uses.
using System;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ixdalin.Ace.Hosting.Swagger
{
    /// <summary>
    /// Marks the operations of deprecated API versions as deprecated, and fills each parameter's
    /// description, default value and required flag from the API explorer's description of it.
    /// </summary>
    public class SwaggerDefaultValues : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            var apiDescription = context.ApiDescription;
            operation.Deprecated |= apiDescription.IsDeprecated();

            if (operation.Parameters == null)
            {
                return;
            }

            foreach (var parameter in operation.Parameters)
            {
                var description = apiDescription.ParameterDescriptions
                    .FirstOrDefault(p => string.Equals(p.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
                if (description == null)
                {
                    continue;
                }

                parameter.Description ??= description.ModelMetadata?.Description;

                var defaultValue = description.DefaultValue;
                if (parameter.Schema != null && parameter.Schema.Default == null &&
                    defaultValue != null && defaultValue is not DBNull)
                {
                    var json = JsonSerializer.Serialize(defaultValue, description.ModelMetadata?.ModelType ?? defaultValue.GetType());
                    parameter.Schema.Default = OpenApiAnyFactory.CreateFromJson(json);
                }

                parameter.Required |= description.IsRequired;
            }
        }
    }
}
