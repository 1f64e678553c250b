/*
 * Declares the client and server plumbing for the gRPC service "rtspstream.Rtspstream", which has
 * two unary methods, GetStreaming and GetCheckStreaming. Both take an AuthToken; the first returns
 * StreamData and the second CheckData. Static marshallers turn each protobuf message into bytes
 * and back, and the Method descriptors join them with the service and method names used on the
 * wire. RtspstreamClient offers a blocking and an async form of each call, each of them ending in
 * CallInvoker with a CallOptions. A server subclasses RtspstreamBase and registers it through one
 * of the two BindService overloads. Warnings about unused assigned fields and missing XML docs are
 * silenced for the file.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Rtspstream {
  public static class Rtspstream
  {
    /// <summary>
    /// Fully qualified service name; gRPC builds each call path as
    /// "/rtspstream.Rtspstream/&lt;Method&gt;", so it must match the server's proto package and
    /// service.
    /// </summary>
    static readonly string __ServiceName = "rtspstream.Rtspstream";

    /// <summary>
    /// Serializes an AuthToken to bytes with ToByteArray and rebuilds one with
    /// AuthToken.Parser.ParseFrom; the two sibling fields do the same for the response types.
    /// </summary>
    static readonly grpc::Marshaller<global::Rtspstream.AuthToken> __Marshaller_rtspstream_AuthToken = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Rtspstream.AuthToken.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Rtspstream.StreamData> __Marshaller_rtspstream_StreamData = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Rtspstream.StreamData.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Rtspstream.CheckData> __Marshaller_rtspstream_CheckData = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Rtspstream.CheckData.Parser.ParseFrom);

    /// <summary>
    /// Unary descriptor: one AuthToken in, one StreamData out; the method name string must match
    /// the server's, or the server answers Unimplemented.
    /// </summary>
    static readonly grpc::Method<global::Rtspstream.AuthToken, global::Rtspstream.StreamData> __Method_GetStreaming = new grpc::Method<global::Rtspstream.AuthToken, global::Rtspstream.StreamData>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetStreaming",
        __Marshaller_rtspstream_AuthToken,
        __Marshaller_rtspstream_StreamData);

    static readonly grpc::Method<global::Rtspstream.AuthToken, global::Rtspstream.CheckData> __Method_GetCheckStreaming = new grpc::Method<global::Rtspstream.AuthToken, global::Rtspstream.CheckData>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCheckStreaming",
        __Marshaller_rtspstream_AuthToken,
        __Marshaller_rtspstream_CheckData);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Returns the first service in the file descriptor held by RtspStreamReflection.
      get { return global::Rtspstream.RtspStreamReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of Rtspstream</summary>
    [grpc::BindServiceMethod(typeof(Rtspstream), "BindService")]
    public abstract class RtspstreamBase
    {
      public virtual global::System.Threading.Tasks.Task<global::Rtspstream.StreamData> GetStreaming(global::Rtspstream.AuthToken request, grpc::ServerCallContext context)
      {
        // An unoverridden method answers every call with status Unimplemented, so a server
        // subclass serves only what it overrides.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::Rtspstream.CheckData> GetCheckStreaming(global::Rtspstream.AuthToken request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for Rtspstream</summary>
    public class RtspstreamClient : grpc::ClientBase<RtspstreamClient>
    {
      /// <summary>Creates a new client for Rtspstream</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public RtspstreamClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for Rtspstream that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public RtspstreamClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected RtspstreamClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected RtspstreamClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      public virtual global::Rtspstream.StreamData GetStreaming(global::Rtspstream.AuthToken request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Packs the optional headers, deadline and cancellation token into CallOptions and
        // delegates to the overload that makes the call.
        return GetStreaming(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Rtspstream.StreamData GetStreaming(global::Rtspstream.AuthToken request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives; a non-OK status surfaces as
        // RpcException, and the null argument means no host override.
        return CallInvoker.BlockingUnaryCall(__Method_GetStreaming, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Rtspstream.StreamData> GetStreamingAsync(global::Rtspstream.AuthToken request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetStreamingAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Rtspstream.StreamData> GetStreamingAsync(global::Rtspstream.AuthToken request, grpc::CallOptions options)
      {
        // Returns at once with an AsyncUnaryCall whose ResponseAsync can be awaited; errors
        // surface when it completes.
        return CallInvoker.AsyncUnaryCall(__Method_GetStreaming, null, options, request);
      }
      public virtual global::Rtspstream.CheckData GetCheckStreaming(global::Rtspstream.AuthToken request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCheckStreaming(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Rtspstream.CheckData GetCheckStreaming(global::Rtspstream.AuthToken request, grpc::CallOptions options)
      {
        // Same blocking pattern as GetStreaming, bound to the GetCheckStreaming descriptor.
        return CallInvoker.BlockingUnaryCall(__Method_GetCheckStreaming, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Rtspstream.CheckData> GetCheckStreamingAsync(global::Rtspstream.AuthToken request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCheckStreamingAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Rtspstream.CheckData> GetCheckStreamingAsync(global::Rtspstream.AuthToken request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetCheckStreaming, null, options, request);
      }
      /// <summary>
      /// ClientBase calls this when deriving a client with changed configuration, so the copy keeps
      /// this concrete type.
      /// </summary>
      protected override RtspstreamClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new RtspstreamClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(RtspstreamBase serviceImpl)
    {
      // Builds a server definition that wires each descriptor to the matching virtual method of
      // serviceImpl.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_GetStreaming, serviceImpl.GetStreaming)
          .AddMethod(__Method_GetCheckStreaming, serviceImpl.GetCheckStreaming).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, RtspstreamBase serviceImpl)
    {
      // A null serviceImpl registers the descriptors with null handlers, letting the binder record
      // the methods without serving them.
      serviceBinder.AddMethod(__Method_GetStreaming, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Rtspstream.AuthToken, global::Rtspstream.StreamData>(serviceImpl.GetStreaming));
      serviceBinder.AddMethod(__Method_GetCheckStreaming, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Rtspstream.AuthToken, global::Rtspstream.CheckData>(serviceImpl.GetCheckStreaming));
    }

  }
}
#endregion
