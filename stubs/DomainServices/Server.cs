// STAND-IN for WCF RIA Services: the server types that the domain services name.
using System;

namespace System.ServiceModel.DomainServices.Server
{
    /// <summary>Base of a domain service; DomainServiceHttpModule creates it and invokes its operations.</summary>
    public abstract class DomainService
    {
    }

    /// <summary>An error whose message the caller of the operation receives.</summary>
    public class DomainException : Exception
    {
        public DomainException(string message)
            : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InvokeAttribute : Attribute
    {
        public bool HasSideEffects { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UpdateAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DeleteAttribute : Attribute
    {
    }
}

namespace System.ServiceModel.DomainServices.Hosting
{
    /// <summary>Marks a domain service that DomainServiceHttpModule exposes to clients.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EnableClientAccessAttribute : Attribute
    {
    }
}
