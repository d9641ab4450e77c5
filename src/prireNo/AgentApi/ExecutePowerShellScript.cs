using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace prireNo
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ExecutePowerShellScriptRequest : IMessage<ExecutePowerShellScriptRequest>, IMessage, System.IEquatable<ExecutePowerShellScriptRequest>, IDeepCloneable<ExecutePowerShellScriptRequest>, IBufferMessage
    {
        private static readonly MessageParser<ExecutePowerShellScriptRequest> _parser = new MessageParser<ExecutePowerShellScriptRequest>(() => new ExecutePowerShellScriptRequest());

        private static readonly MapField<string, string>.Codec _map_sensitiveEnvVars_codec = new MapField<string, string>.Codec(FieldCodec.ForString(10u, ""), FieldCodec.ForString(18u, ""), 50u);

        private UnknownFieldSet _unknownFields;

        public const int ThumbprintFieldNumber = 1;
        public const int DeploymentIdFieldNumber = 2;
        public const int ReleaseVersionFieldNumber = 3;
        public const int ScriptBodyFieldNumber = 4;
        public const int ProjectNameFieldNumber = 5;
        public const int SensitiveEnvVarsFieldNumber = 6;
        public const int TimeoutSecondsFieldNumber = 7;

        private string thumbprint_ = "";
        private int deploymentId_;
        private string releaseVersion_ = "";
        private string scriptBody_ = "";
        private string projectName_ = "";
        private readonly MapField<string, string> sensitiveEnvVars_ = new MapField<string, string>();
        private int timeoutSeconds_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ExecutePowerShellScriptRequest> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[30]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecutePowerShellScriptRequest()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecutePowerShellScriptRequest(ExecutePowerShellScriptRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            scriptBody_ = other.scriptBody_;
            projectName_ = other.projectName_;
            sensitiveEnvVars_ = other.sensitiveEnvVars_.Clone();
            timeoutSeconds_ = other.timeoutSeconds_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecutePowerShellScriptRequest Clone()
        {
            return new ExecutePowerShellScriptRequest(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set { thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DeploymentId
        {
            get { return deploymentId_; }
            set { deploymentId_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReleaseVersion
        {
            get { return releaseVersion_; }
            set { releaseVersion_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ScriptBody
        {
            get { return scriptBody_; }
            set { scriptBody_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProjectName
        {
            get { return projectName_; }
            set { projectName_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public MapField<string, string> SensitiveEnvVars
        {
            get { return sensitiveEnvVars_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int TimeoutSeconds
        {
            get { return timeoutSeconds_; }
            set { timeoutSeconds_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ExecutePowerShellScriptRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ExecutePowerShellScriptRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Thumbprint != other.Thumbprint) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ScriptBody != other.ScriptBody) return false;
            if (ProjectName != other.ProjectName) return false;
            if (!SensitiveEnvVars.Equals(other.SensitiveEnvVars)) return false;
            if (TimeoutSeconds != other.TimeoutSeconds) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ScriptBody.Length != 0) hash ^= ScriptBody.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
            hash ^= SensitiveEnvVars.GetHashCode();
            if (TimeoutSeconds != 0) hash ^= TimeoutSeconds.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (Thumbprint.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Thumbprint);
            }
            if (DeploymentId != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(ReleaseVersion);
            }
            if (ScriptBody.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(ScriptBody);
            }
            if (ProjectName.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(ProjectName);
            }
            sensitiveEnvVars_.WriteTo(ref output, _map_sensitiveEnvVars_codec);
            if (TimeoutSeconds != 0)
            {
                output.WriteRawTag(56);
                output.WriteInt32(TimeoutSeconds);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Thumbprint.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Thumbprint);
            }
            if (DeploymentId != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ScriptBody.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ScriptBody);
            }
            if (ProjectName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ProjectName);
            }
            size += sensitiveEnvVars_.CalculateSize(_map_sensitiveEnvVars_codec);
            if (TimeoutSeconds != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(TimeoutSeconds);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ExecutePowerShellScriptRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
            }
            if (other.DeploymentId != 0)
            {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0)
            {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ScriptBody.Length != 0)
            {
                ScriptBody = other.ScriptBody;
            }
            if (other.ProjectName.Length != 0)
            {
                ProjectName = other.ProjectName;
            }
            sensitiveEnvVars_.MergeFrom((IDictionary<string, string>)other.sensitiveEnvVars_);
            if (other.TimeoutSeconds != 0)
            {
                TimeoutSeconds = other.TimeoutSeconds;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                        Thumbprint = input.ReadString();
                        break;
                    case 16:
                        DeploymentId = input.ReadInt32();
                        break;
                    case 26:
                        ReleaseVersion = input.ReadString();
                        break;
                    case 34:
                        ScriptBody = input.ReadString();
                        break;
                    case 42:
                        ProjectName = input.ReadString();
                        break;
                    case 50:
                        sensitiveEnvVars_.AddEntriesFrom(ref input, _map_sensitiveEnvVars_codec);
                        break;
                    case 56:
                        TimeoutSeconds = input.ReadInt32();
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ExecutePowerShellScriptResponse : IMessage<ExecutePowerShellScriptResponse>, IMessage, System.IEquatable<ExecutePowerShellScriptResponse>, IDeepCloneable<ExecutePowerShellScriptResponse>, IBufferMessage
    {
        private static readonly MessageParser<ExecutePowerShellScriptResponse> _parser = new MessageParser<ExecutePowerShellScriptResponse>(() => new ExecutePowerShellScriptResponse());

        private UnknownFieldSet _unknownFields;

        public const int SuccessFieldNumber = 1;
        public const int ErrorMessageFieldNumber = 2;
        public const int SuccessMessageFieldNumber = 3;

        private bool success_;
        private string errorMessage_ = "";
        private string successMessage_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ExecutePowerShellScriptResponse> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[31]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecutePowerShellScriptResponse()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecutePowerShellScriptResponse(ExecutePowerShellScriptResponse other) : this()
        {
            success_ = other.success_;
            errorMessage_ = other.errorMessage_;
            successMessage_ = other.successMessage_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecutePowerShellScriptResponse Clone()
        {
            return new ExecutePowerShellScriptResponse(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set { success_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set { errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string SuccessMessage
        {
            get { return successMessage_; }
            set { successMessage_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ExecutePowerShellScriptResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ExecutePowerShellScriptResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Success != other.Success) return false;
            if (ErrorMessage != other.ErrorMessage) return false;
            if (SuccessMessage != other.SuccessMessage) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Success) hash ^= Success.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
            if (SuccessMessage.Length != 0) hash ^= SuccessMessage.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (Success)
            {
                output.WriteRawTag(8);
                output.WriteBool(Success);
            }
            if (ErrorMessage.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(ErrorMessage);
            }
            if (SuccessMessage.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(SuccessMessage);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Success)
            {
                size += 1 + 1;
            }
            if (ErrorMessage.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ErrorMessage);
            }
            if (SuccessMessage.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(SuccessMessage);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ExecutePowerShellScriptResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success)
            {
                Success = other.Success;
            }
            if (other.ErrorMessage.Length != 0)
            {
                ErrorMessage = other.ErrorMessage;
            }
            if (other.SuccessMessage.Length != 0)
            {
                SuccessMessage = other.SuccessMessage;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        Success = input.ReadBool();
                        break;
                    case 18:
                        ErrorMessage = input.ReadString();
                        break;
                    case 26:
                        SuccessMessage = input.ReadString();
                        break;
                }
            }
        }
    }
}
