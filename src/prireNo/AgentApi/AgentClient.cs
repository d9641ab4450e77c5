using System.CodeDom.Compiler;
using Google.Protobuf;
using Grpc.Core;

namespace prireNo
{
    public static partial class Agent
    {
        static readonly string __ServiceName = "agent.Agent";

        [GeneratedCode("grpc_csharp_plugin", null)]
        static void __Helper_SerializeMessage(IMessage message, SerializationContext context)
        {
            if (message is IBufferMessage)
            {
                context.SetPayloadLength(message.CalculateSize());
                MessageExtensions.WriteTo(message, context.GetBufferWriter());
                context.Complete();
                return;
            }
            context.Complete(MessageExtensions.ToByteArray(message));
        }

        [GeneratedCode("grpc_csharp_plugin", null)]
        static class __Helper_MessageCache<T>
        {
            public static readonly bool IsBufferMessage = System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(IBufferMessage)).IsAssignableFrom(typeof(T));
        }

        [GeneratedCode("grpc_csharp_plugin", null)]
        static T __Helper_DeserializeMessage<T>(DeserializationContext context, MessageParser<T> parser) where T : IMessage<T>
        {
            if (__Helper_MessageCache<T>.IsBufferMessage)
            {
                return parser.ParseFrom(context.PayloadAsReadOnlySequence());
            }
            return parser.ParseFrom(context.PayloadAsNewBuffer());
        }

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<UpTimeRequest> __Marshaller_agent_UpTimeRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, UpTimeRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<UpTimeResponse> __Marshaller_agent_UpTimeResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, UpTimeResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ThumbPrintRequest> __Marshaller_agent_ThumbPrintRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ThumbPrintRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ThumbPrintResponse> __Marshaller_agent_ThumbPrintResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ThumbPrintResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<AvailableDiskSpaceRequest> __Marshaller_agent_AvailableDiskSpaceRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, AvailableDiskSpaceRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<AvailableDiskSpaceResponse> __Marshaller_agent_AvailableDiskSpaceResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, AvailableDiskSpaceResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<OSVersionRequest> __Marshaller_agent_OSVersionRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, OSVersionRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<OSVersionResponse> __Marshaller_agent_OSVersionResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, OSVersionResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<IdentityRequest> __Marshaller_agent_IdentityRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, IdentityRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<IdentityResponse> __Marshaller_agent_IdentityResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, IdentityResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<IsLocalAdministratorRequest> __Marshaller_agent_IsLocalAdministratorRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, IsLocalAdministratorRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<IsLocalAdministratorResponse> __Marshaller_agent_IsLocalAdministratorResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, IsLocalAdministratorResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<HostnameRequest> __Marshaller_agent_HostnameRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, HostnameRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<HostnameResponse> __Marshaller_agent_HostnameResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, HostnameResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<FrameworkRequest> __Marshaller_agent_FrameworkRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, FrameworkRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<FrameworkResponse> __Marshaller_agent_FrameworkResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, FrameworkResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<AgentVersionRequest> __Marshaller_agent_AgentVersionRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, AgentVersionRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<AgentVersionResponse> __Marshaller_agent_AgentVersionResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, AgentVersionResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<PackageUploadRequest> __Marshaller_agent_PackageUploadRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, PackageUploadRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<PackageUploadResponse> __Marshaller_agent_PackageUploadResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, PackageUploadResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<PackageExtractRequest> __Marshaller_agent_PackageExtractRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, PackageExtractRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<PackageExtractResponse> __Marshaller_agent_PackageExtractResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, PackageExtractResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<VariableSubstitutionRequest> __Marshaller_agent_VariableSubstitutionRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, VariableSubstitutionRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<VariableSubstitutionResponse> __Marshaller_agent_VariableSubstitutionResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, VariableSubstitutionResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<SetIISPropertiesRequest> __Marshaller_agent_SetIISPropertiesRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, SetIISPropertiesRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<SetIISPropertiesResponse> __Marshaller_agent_SetIISPropertiesResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, SetIISPropertiesResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<InstallCertificateRequest> __Marshaller_agent_InstallCertificateRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, InstallCertificateRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<InstallCertificateResponse> __Marshaller_agent_InstallCertificateResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, InstallCertificateResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ExecutePowerShellScriptRequest> __Marshaller_agent_ExecutePowerShellScriptRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ExecutePowerShellScriptRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ExecutePowerShellScriptResponse> __Marshaller_agent_ExecutePowerShellScriptResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ExecutePowerShellScriptResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ConfigTransformRequest> __Marshaller_agent_ConfigTransformRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ConfigTransformRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ConfigTransformResponse> __Marshaller_agent_ConfigTransformResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ConfigTransformResponse.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ExecuteHttpRequestRequest> __Marshaller_agent_ExecuteHttpRequestRequest = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ExecuteHttpRequestRequest.Parser));
        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Marshaller<ExecuteHttpRequestResponse> __Marshaller_agent_ExecuteHttpRequestResponse = Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, ExecuteHttpRequestResponse.Parser));

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<UpTimeRequest, UpTimeResponse> __Method_WhatIsYourUpTime = new Method<UpTimeRequest, UpTimeResponse>(
                MethodType.Unary,
                __ServiceName,
                "WhatIsYourUpTime",
                __Marshaller_agent_UpTimeRequest,
                __Marshaller_agent_UpTimeResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<ThumbPrintRequest, ThumbPrintResponse> __Method_WhatIsYourThumbprint = new Method<ThumbPrintRequest, ThumbPrintResponse>(
                MethodType.Unary,
                __ServiceName,
                "WhatIsYourThumbprint",
                __Marshaller_agent_ThumbPrintRequest,
                __Marshaller_agent_ThumbPrintResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<AvailableDiskSpaceRequest, AvailableDiskSpaceResponse> __Method_HowMuchAvailableDiskSpaceDoYouHave = new Method<AvailableDiskSpaceRequest, AvailableDiskSpaceResponse>(
                MethodType.Unary,
                __ServiceName,
                "HowMuchAvailableDiskSpaceDoYouHave",
                __Marshaller_agent_AvailableDiskSpaceRequest,
                __Marshaller_agent_AvailableDiskSpaceResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<OSVersionRequest, OSVersionResponse> __Method_OSVersion = new Method<OSVersionRequest, OSVersionResponse>(
                MethodType.Unary,
                __ServiceName,
                "OSVersion",
                __Marshaller_agent_OSVersionRequest,
                __Marshaller_agent_OSVersionResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<IdentityRequest, IdentityResponse> __Method_Identity = new Method<IdentityRequest, IdentityResponse>(
                MethodType.Unary,
                __ServiceName,
                "Identity",
                __Marshaller_agent_IdentityRequest,
                __Marshaller_agent_IdentityResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<IsLocalAdministratorRequest, IsLocalAdministratorResponse> __Method_IsLocalAdmin = new Method<IsLocalAdministratorRequest, IsLocalAdministratorResponse>(
                MethodType.Unary,
                __ServiceName,
                "IsLocalAdmin",
                __Marshaller_agent_IsLocalAdministratorRequest,
                __Marshaller_agent_IsLocalAdministratorResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<HostnameRequest, HostnameResponse> __Method_Hostname = new Method<HostnameRequest, HostnameResponse>(
                MethodType.Unary,
                __ServiceName,
                "Hostname",
                __Marshaller_agent_HostnameRequest,
                __Marshaller_agent_HostnameResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<FrameworkRequest, FrameworkResponse> __Method_Framework = new Method<FrameworkRequest, FrameworkResponse>(
                MethodType.Unary,
                __ServiceName,
                "Framework",
                __Marshaller_agent_FrameworkRequest,
                __Marshaller_agent_FrameworkResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<AgentVersionRequest, AgentVersionResponse> __Method_AgentVersion = new Method<AgentVersionRequest, AgentVersionResponse>(
                MethodType.Unary,
                __ServiceName,
                "AgentVersion",
                __Marshaller_agent_AgentVersionRequest,
                __Marshaller_agent_AgentVersionResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<PackageUploadRequest, PackageUploadResponse> __Method_UploadPackage = new Method<PackageUploadRequest, PackageUploadResponse>(
                MethodType.ClientStreaming,
                __ServiceName,
                "UploadPackage",
                __Marshaller_agent_PackageUploadRequest,
                __Marshaller_agent_PackageUploadResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<PackageExtractRequest, PackageExtractResponse> __Method_ExtractPackage = new Method<PackageExtractRequest, PackageExtractResponse>(
                MethodType.Unary,
                __ServiceName,
                "ExtractPackage",
                __Marshaller_agent_PackageExtractRequest,
                __Marshaller_agent_PackageExtractResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<VariableSubstitutionRequest, VariableSubstitutionResponse> __Method_SubstituteVariables = new Method<VariableSubstitutionRequest, VariableSubstitutionResponse>(
                MethodType.Unary,
                __ServiceName,
                "SubstituteVariables",
                __Marshaller_agent_VariableSubstitutionRequest,
                __Marshaller_agent_VariableSubstitutionResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<SetIISPropertiesRequest, SetIISPropertiesResponse> __Method_SetIISProperties = new Method<SetIISPropertiesRequest, SetIISPropertiesResponse>(
                MethodType.Unary,
                __ServiceName,
                "SetIISProperties",
                __Marshaller_agent_SetIISPropertiesRequest,
                __Marshaller_agent_SetIISPropertiesResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<InstallCertificateRequest, InstallCertificateResponse> __Method_InstallCertificate = new Method<InstallCertificateRequest, InstallCertificateResponse>(
                MethodType.Unary,
                __ServiceName,
                "InstallCertificate",
                __Marshaller_agent_InstallCertificateRequest,
                __Marshaller_agent_InstallCertificateResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<ExecutePowerShellScriptRequest, ExecutePowerShellScriptResponse> __Method_ExecutePowerShellScript = new Method<ExecutePowerShellScriptRequest, ExecutePowerShellScriptResponse>(
                MethodType.Unary,
                __ServiceName,
                "ExecutePowerShellScript",
                __Marshaller_agent_ExecutePowerShellScriptRequest,
                __Marshaller_agent_ExecutePowerShellScriptResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<ConfigTransformRequest, ConfigTransformResponse> __Method_TransformConfigurationFiles = new Method<ConfigTransformRequest, ConfigTransformResponse>(
                MethodType.Unary,
                __ServiceName,
                "TransformConfigurationFiles",
                __Marshaller_agent_ConfigTransformRequest,
                __Marshaller_agent_ConfigTransformResponse);

        [GeneratedCode("grpc_csharp_plugin", null)]
        static readonly Method<ExecuteHttpRequestRequest, ExecuteHttpRequestResponse> __Method_ExecuteHttpRequest = new Method<ExecuteHttpRequestRequest, ExecuteHttpRequestResponse>(
                MethodType.Unary,
                __ServiceName,
                "ExecuteHttpRequest",
                __Marshaller_agent_ExecuteHttpRequestRequest,
                __Marshaller_agent_ExecuteHttpRequestResponse);

        public static Google.Protobuf.Reflection.ServiceDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.Services[0]; }
        }

        public partial class AgentClient : ClientBase<AgentClient>
        {
            [GeneratedCode("grpc_csharp_plugin", null)]
            public AgentClient(ChannelBase channel) : base(channel)
            {
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public AgentClient(CallInvoker callInvoker) : base(callInvoker)
            {
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            protected AgentClient() : base()
            {
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            protected AgentClient(ClientBaseConfiguration configuration) : base(configuration)
            {
            }

            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual UpTimeResponse WhatIsYourUpTime(UpTimeRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return WhatIsYourUpTime(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual UpTimeResponse WhatIsYourUpTime(UpTimeRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_WhatIsYourUpTime, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<UpTimeResponse> WhatIsYourUpTimeAsync(UpTimeRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return WhatIsYourUpTimeAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<UpTimeResponse> WhatIsYourUpTimeAsync(UpTimeRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_WhatIsYourUpTime, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ThumbPrintResponse WhatIsYourThumbprint(ThumbPrintRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return WhatIsYourThumbprint(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ThumbPrintResponse WhatIsYourThumbprint(ThumbPrintRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_WhatIsYourThumbprint, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ThumbPrintResponse> WhatIsYourThumbprintAsync(ThumbPrintRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return WhatIsYourThumbprintAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ThumbPrintResponse> WhatIsYourThumbprintAsync(ThumbPrintRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_WhatIsYourThumbprint, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AvailableDiskSpaceResponse HowMuchAvailableDiskSpaceDoYouHave(AvailableDiskSpaceRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return HowMuchAvailableDiskSpaceDoYouHave(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AvailableDiskSpaceResponse HowMuchAvailableDiskSpaceDoYouHave(AvailableDiskSpaceRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_HowMuchAvailableDiskSpaceDoYouHave, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<AvailableDiskSpaceResponse> HowMuchAvailableDiskSpaceDoYouHaveAsync(AvailableDiskSpaceRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return HowMuchAvailableDiskSpaceDoYouHaveAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<AvailableDiskSpaceResponse> HowMuchAvailableDiskSpaceDoYouHaveAsync(AvailableDiskSpaceRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_HowMuchAvailableDiskSpaceDoYouHave, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual OSVersionResponse OSVersion(OSVersionRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return OSVersion(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual OSVersionResponse OSVersion(OSVersionRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_OSVersion, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<OSVersionResponse> OSVersionAsync(OSVersionRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return OSVersionAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<OSVersionResponse> OSVersionAsync(OSVersionRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_OSVersion, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual IdentityResponse Identity(IdentityRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Identity(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual IdentityResponse Identity(IdentityRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_Identity, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<IdentityResponse> IdentityAsync(IdentityRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return IdentityAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<IdentityResponse> IdentityAsync(IdentityRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_Identity, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual IsLocalAdministratorResponse IsLocalAdmin(IsLocalAdministratorRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return IsLocalAdmin(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual IsLocalAdministratorResponse IsLocalAdmin(IsLocalAdministratorRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_IsLocalAdmin, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<IsLocalAdministratorResponse> IsLocalAdminAsync(IsLocalAdministratorRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return IsLocalAdminAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<IsLocalAdministratorResponse> IsLocalAdminAsync(IsLocalAdministratorRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_IsLocalAdmin, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual HostnameResponse Hostname(HostnameRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Hostname(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual HostnameResponse Hostname(HostnameRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_Hostname, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<HostnameResponse> HostnameAsync(HostnameRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return HostnameAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<HostnameResponse> HostnameAsync(HostnameRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_Hostname, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual FrameworkResponse Framework(FrameworkRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Framework(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual FrameworkResponse Framework(FrameworkRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_Framework, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<FrameworkResponse> FrameworkAsync(FrameworkRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return FrameworkAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<FrameworkResponse> FrameworkAsync(FrameworkRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_Framework, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AgentVersionResponse AgentVersion(AgentVersionRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return AgentVersion(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AgentVersionResponse AgentVersion(AgentVersionRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_AgentVersion, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<AgentVersionResponse> AgentVersionAsync(AgentVersionRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return AgentVersionAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<AgentVersionResponse> AgentVersionAsync(AgentVersionRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_AgentVersion, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncClientStreamingCall<PackageUploadRequest, PackageUploadResponse> UploadPackage(Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return UploadPackage(new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncClientStreamingCall<PackageUploadRequest, PackageUploadResponse> UploadPackage(CallOptions options)
            {
                return CallInvoker.AsyncClientStreamingCall(__Method_UploadPackage, null, options);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual PackageExtractResponse ExtractPackage(PackageExtractRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return ExtractPackage(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual PackageExtractResponse ExtractPackage(PackageExtractRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_ExtractPackage, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<PackageExtractResponse> ExtractPackageAsync(PackageExtractRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return ExtractPackageAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<PackageExtractResponse> ExtractPackageAsync(PackageExtractRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_ExtractPackage, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual VariableSubstitutionResponse SubstituteVariables(VariableSubstitutionRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return SubstituteVariables(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual VariableSubstitutionResponse SubstituteVariables(VariableSubstitutionRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_SubstituteVariables, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<VariableSubstitutionResponse> SubstituteVariablesAsync(VariableSubstitutionRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return SubstituteVariablesAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<VariableSubstitutionResponse> SubstituteVariablesAsync(VariableSubstitutionRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_SubstituteVariables, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual SetIISPropertiesResponse SetIISProperties(SetIISPropertiesRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return SetIISProperties(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual SetIISPropertiesResponse SetIISProperties(SetIISPropertiesRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_SetIISProperties, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<SetIISPropertiesResponse> SetIISPropertiesAsync(SetIISPropertiesRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return SetIISPropertiesAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<SetIISPropertiesResponse> SetIISPropertiesAsync(SetIISPropertiesRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_SetIISProperties, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual InstallCertificateResponse InstallCertificate(InstallCertificateRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return InstallCertificate(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual InstallCertificateResponse InstallCertificate(InstallCertificateRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_InstallCertificate, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<InstallCertificateResponse> InstallCertificateAsync(InstallCertificateRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return InstallCertificateAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<InstallCertificateResponse> InstallCertificateAsync(InstallCertificateRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_InstallCertificate, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ExecutePowerShellScriptResponse ExecutePowerShellScript(ExecutePowerShellScriptRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return ExecutePowerShellScript(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ExecutePowerShellScriptResponse ExecutePowerShellScript(ExecutePowerShellScriptRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_ExecutePowerShellScript, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ExecutePowerShellScriptResponse> ExecutePowerShellScriptAsync(ExecutePowerShellScriptRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return ExecutePowerShellScriptAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ExecutePowerShellScriptResponse> ExecutePowerShellScriptAsync(ExecutePowerShellScriptRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_ExecutePowerShellScript, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ConfigTransformResponse TransformConfigurationFiles(ConfigTransformRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return TransformConfigurationFiles(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ConfigTransformResponse TransformConfigurationFiles(ConfigTransformRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_TransformConfigurationFiles, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ConfigTransformResponse> TransformConfigurationFilesAsync(ConfigTransformRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return TransformConfigurationFilesAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ConfigTransformResponse> TransformConfigurationFilesAsync(ConfigTransformRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_TransformConfigurationFiles, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ExecuteHttpRequestResponse ExecuteHttpRequest(ExecuteHttpRequestRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return ExecuteHttpRequest(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual ExecuteHttpRequestResponse ExecuteHttpRequest(ExecuteHttpRequestRequest request, CallOptions options)
            {
                return CallInvoker.BlockingUnaryCall(__Method_ExecuteHttpRequest, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ExecuteHttpRequestResponse> ExecuteHttpRequestAsync(ExecuteHttpRequestRequest request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default(CancellationToken))
            {
                return ExecuteHttpRequestAsync(request, new CallOptions(headers, deadline, cancellationToken));
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            public virtual AsyncUnaryCall<ExecuteHttpRequestResponse> ExecuteHttpRequestAsync(ExecuteHttpRequestRequest request, CallOptions options)
            {
                return CallInvoker.AsyncUnaryCall(__Method_ExecuteHttpRequest, null, options, request);
            }
            [GeneratedCode("grpc_csharp_plugin", null)]
            protected override AgentClient NewInstance(ClientBaseConfiguration configuration)
            {
                return new AgentClient(configuration);
            }
        }

    }
}
