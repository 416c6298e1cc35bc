// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Swagger): only the members that src/ uses.
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ixdalin.Ace.Hosting.Swagger
{
    /// <summary>
    /// Gives every enum schema AutoRest's x-ms-enum extension, so generated clients name the enum
    /// after its .NET type.
    /// </summary>
    public class AutoRestSchemaFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            var type = context.Type;
            if (type != null && type.IsEnum)
            {
                schema.Extensions["x-ms-enum"] = AutoRestEnumExtension.Create(type);
            }
        }
    }
}
