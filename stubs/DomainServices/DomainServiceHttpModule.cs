// STAND-IN for WCF RIA Services hosting: an HTTP module that takes a POST to
// <Service-Name-With-Dashes>.svc/json/<Operation> with the operation's arguments as a JSON
// object, validates each argument's DataAnnotations, invokes the operation on a new instance
// of the domain service and writes the result, the validation errors or the error as JSON.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.DomainServices.Server;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.ServiceModel.DomainServices.Hosting
{
    public class DomainServiceHttpModule : IHttpModule
    {
        private static readonly Regex Route = new Regex(@"([\w-]+)\.svc/json/(\w+)$", RegexOptions.IgnoreCase);

        public void Init(HttpApplication application)
        {
            application.PostAuthenticateRequest += OnPostAuthenticateRequest;
        }

        public void Dispose()
        {
        }

        private static void OnPostAuthenticateRequest(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            Match match = Route.Match(context.Request.Path);
            if (!match.Success)
            {
                return;
            }

            Type service = BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                .Select(a => a.GetType(match.Groups[1].Value.Replace('-', '.'), false, true))
                .FirstOrDefault(t => t != null && typeof(DomainService).IsAssignableFrom(t) && t.IsDefined(typeof(EnableClientAccessAttribute), true));
            MethodInfo operation = service == null ? null : service.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => string.Equals(m.Name, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            if (operation == null)
            {
                Write(context, 404, new { ErrorMessage = "No such domain operation: " + match.Value });
                return;
            }

            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            JObject values = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            object[] arguments = operation.GetParameters().Select(p => Argument(values.GetValue(p.Name, StringComparison.OrdinalIgnoreCase), p.ParameterType)).ToArray();

            List<ValidationResult> errors = new List<ValidationResult>();
            foreach (object argument in arguments.Where(a => a != null && a.GetType().IsClass && !(a is string) && !a.GetType().IsArray))
            {
                Validator.TryValidateObject(argument, new ValidationContext(argument, null, null), errors, true);
            }

            if (errors.Count > 0)
            {
                Write(context, 400, new { ValidationErrors = errors.Select(r => new { r.ErrorMessage, r.MemberNames }) });
                return;
            }

            try
            {
                // The service is made with Activator and is neither initialized with a context nor
                // disposed, unlike WCF RIA Services, which does both for each operation.
                object result = operation.Invoke(Activator.CreateInstance(service), arguments);
                Write(context, 200, new JObject { { operation.Name + "Result", result == null ? null : JToken.FromObject(result) } });
            }
            catch (TargetInvocationException ex)
            {
                // Any inner exception's message goes to the caller here, while WCF RIA Services
                // passes on a DomainException's message but hides other messages unless exception
                // details are enabled.
                Write(context, 500, new { ErrorMessage = ex.InnerException.Message });
            }
        }

        private static object Argument(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            return token.ToObject(type);
        }

        private static void Write(HttpContext context, int status, object content)
        {
            context.Response.StatusCode = status;
            context.Response.TrySkipIisCustomErrors = true;
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(content));
            context.ApplicationInstance.CompleteRequest();
        }
    }
}
