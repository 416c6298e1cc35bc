// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Swagger): only the members that src/ uses.
using System.Linq;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ixdalin.Ace.Hosting.Swagger
{
    /// <summary>
    /// Turns a property written as allOf with a single reference back into that plain reference,
    /// the form AutoRest reads.
    /// </summary>
    public class AutoRestReverseAllOfPropertiesFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            if (schema.Properties == null)
            {
                return;
            }

            foreach (var name in schema.Properties.Keys.ToList())
            {
                var property = schema.Properties[name];
                if (property.Reference == null && property.AllOf?.Count == 1 && property.AllOf[0].Reference != null)
                {
                    schema.Properties[name] = new OpenApiSchema
                    {
                        Reference = property.AllOf[0].Reference,
                        Description = property.Description,
                        Nullable = property.Nullable
                    };
                }
            }
        }
    }
}
