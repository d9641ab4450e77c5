using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace prireNo
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class UpTimeRequest : IMessage<UpTimeRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<UpTimeRequest> _parser = new MessageParser<UpTimeRequest>(() => new UpTimeRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<UpTimeRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[0]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UpTimeRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UpTimeRequest(UpTimeRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UpTimeRequest Clone()
        {
            return new UpTimeRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as UpTimeRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(UpTimeRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(UpTimeRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class UpTimeResponse : IMessage<UpTimeResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<UpTimeResponse> _parser = new MessageParser<UpTimeResponse>(() => new UpTimeResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<UpTimeResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[1]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UpTimeResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UpTimeResponse(UpTimeResponse other) : this()
        {
            upSince_ = other.upSince_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public UpTimeResponse Clone()
        {
            return new UpTimeResponse(this);
        }

        public const int UpSinceFieldNumber = 1;
        private string upSince_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string UpSince
        {
            get { return upSince_; }
            set
            {
                upSince_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as UpTimeResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(UpTimeResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (UpSince != other.UpSince) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UpSince.Length != 0) hash ^= UpSince.GetHashCode();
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
            if (UpSince.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(UpSince);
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
            if (UpSince.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(UpSince);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(UpTimeResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.UpSince.Length != 0)
            {
                UpSince = other.UpSince;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        UpSince = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ThumbPrintRequest : IMessage<ThumbPrintRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<ThumbPrintRequest> _parser = new MessageParser<ThumbPrintRequest>(() => new ThumbPrintRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ThumbPrintRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[2]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThumbPrintRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThumbPrintRequest(ThumbPrintRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThumbPrintRequest Clone()
        {
            return new ThumbPrintRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ThumbPrintRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ThumbPrintRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ThumbPrintRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ThumbPrintResponse : IMessage<ThumbPrintResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<ThumbPrintResponse> _parser = new MessageParser<ThumbPrintResponse>(() => new ThumbPrintResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ThumbPrintResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[3]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThumbPrintResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThumbPrintResponse(ThumbPrintResponse other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThumbPrintResponse Clone()
        {
            return new ThumbPrintResponse(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ThumbPrintResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ThumbPrintResponse other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ThumbPrintResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class AvailableDiskSpaceRequest : IMessage<AvailableDiskSpaceRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<AvailableDiskSpaceRequest> _parser = new MessageParser<AvailableDiskSpaceRequest>(() => new AvailableDiskSpaceRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<AvailableDiskSpaceRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[4]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AvailableDiskSpaceRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AvailableDiskSpaceRequest(AvailableDiskSpaceRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AvailableDiskSpaceRequest Clone()
        {
            return new AvailableDiskSpaceRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as AvailableDiskSpaceRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(AvailableDiskSpaceRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(AvailableDiskSpaceRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class AvailableDiskSpaceResponse : IMessage<AvailableDiskSpaceResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<AvailableDiskSpaceResponse> _parser = new MessageParser<AvailableDiskSpaceResponse>(() => new AvailableDiskSpaceResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<AvailableDiskSpaceResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[5]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AvailableDiskSpaceResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AvailableDiskSpaceResponse(AvailableDiskSpaceResponse other) : this()
        {
            availableBytes_ = other.availableBytes_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AvailableDiskSpaceResponse Clone()
        {
            return new AvailableDiskSpaceResponse(this);
        }

        public const int AvailableBytesFieldNumber = 1;
        private long availableBytes_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long AvailableBytes
        {
            get { return availableBytes_; }
            set
            {
                availableBytes_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as AvailableDiskSpaceResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(AvailableDiskSpaceResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (AvailableBytes != other.AvailableBytes) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (AvailableBytes != 0L) hash ^= AvailableBytes.GetHashCode();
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
            if (AvailableBytes != 0L)
            {
                output.WriteRawTag(8);
                output.WriteInt64(AvailableBytes);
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
            if (AvailableBytes != 0L)
            {
                size += 1 + CodedOutputStream.ComputeInt64Size(AvailableBytes);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(AvailableDiskSpaceResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.AvailableBytes != 0L)
            {
                AvailableBytes = other.AvailableBytes;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        AvailableBytes = input.ReadInt64();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class OSVersionRequest : IMessage<OSVersionRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<OSVersionRequest> _parser = new MessageParser<OSVersionRequest>(() => new OSVersionRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<OSVersionRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[6]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public OSVersionRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public OSVersionRequest(OSVersionRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public OSVersionRequest Clone()
        {
            return new OSVersionRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as OSVersionRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(OSVersionRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(OSVersionRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class OSVersionResponse : IMessage<OSVersionResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<OSVersionResponse> _parser = new MessageParser<OSVersionResponse>(() => new OSVersionResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<OSVersionResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[7]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public OSVersionResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public OSVersionResponse(OSVersionResponse other) : this()
        {
            version_ = other.version_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public OSVersionResponse Clone()
        {
            return new OSVersionResponse(this);
        }

        public const int VersionFieldNumber = 1;
        private string version_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Version
        {
            get { return version_; }
            set
            {
                version_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as OSVersionResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(OSVersionResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Version != other.Version) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Version.Length != 0) hash ^= Version.GetHashCode();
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
            if (Version.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Version);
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
            if (Version.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Version);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(OSVersionResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Version.Length != 0)
            {
                Version = other.Version;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Version = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class IdentityRequest : IMessage<IdentityRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<IdentityRequest> _parser = new MessageParser<IdentityRequest>(() => new IdentityRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<IdentityRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[8]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IdentityRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IdentityRequest(IdentityRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IdentityRequest Clone()
        {
            return new IdentityRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as IdentityRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(IdentityRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(IdentityRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class IdentityResponse : IMessage<IdentityResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<IdentityResponse> _parser = new MessageParser<IdentityResponse>(() => new IdentityResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<IdentityResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[9]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IdentityResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IdentityResponse(IdentityResponse other) : this()
        {
            identity_ = other.identity_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IdentityResponse Clone()
        {
            return new IdentityResponse(this);
        }

        public const int IdentityFieldNumber = 1;
        private string identity_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Identity
        {
            get { return identity_; }
            set
            {
                identity_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as IdentityResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(IdentityResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Identity != other.Identity) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Identity.Length != 0) hash ^= Identity.GetHashCode();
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
            if (Identity.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Identity);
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
            if (Identity.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Identity);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(IdentityResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Identity.Length != 0)
            {
                Identity = other.Identity;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Identity = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class IsLocalAdministratorRequest : IMessage<IsLocalAdministratorRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<IsLocalAdministratorRequest> _parser = new MessageParser<IsLocalAdministratorRequest>(() => new IsLocalAdministratorRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<IsLocalAdministratorRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[10]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IsLocalAdministratorRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IsLocalAdministratorRequest(IsLocalAdministratorRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IsLocalAdministratorRequest Clone()
        {
            return new IsLocalAdministratorRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as IsLocalAdministratorRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(IsLocalAdministratorRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(IsLocalAdministratorRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class IsLocalAdministratorResponse : IMessage<IsLocalAdministratorResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<IsLocalAdministratorResponse> _parser = new MessageParser<IsLocalAdministratorResponse>(() => new IsLocalAdministratorResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<IsLocalAdministratorResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[11]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IsLocalAdministratorResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IsLocalAdministratorResponse(IsLocalAdministratorResponse other) : this()
        {
            result_ = other.result_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public IsLocalAdministratorResponse Clone()
        {
            return new IsLocalAdministratorResponse(this);
        }

        public const int ResultFieldNumber = 1;
        private bool result_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Result
        {
            get { return result_; }
            set
            {
                result_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as IsLocalAdministratorResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(IsLocalAdministratorResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Result != other.Result) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Result != false) hash ^= Result.GetHashCode();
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
            if (Result != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(Result);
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
            if (Result != false)
            {
                size += 1 + 1;
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(IsLocalAdministratorResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Result != false)
            {
                Result = other.Result;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Result = input.ReadBool();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class HostnameRequest : IMessage<HostnameRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<HostnameRequest> _parser = new MessageParser<HostnameRequest>(() => new HostnameRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<HostnameRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[12]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public HostnameRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public HostnameRequest(HostnameRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public HostnameRequest Clone()
        {
            return new HostnameRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as HostnameRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(HostnameRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(HostnameRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class HostnameResponse : IMessage<HostnameResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<HostnameResponse> _parser = new MessageParser<HostnameResponse>(() => new HostnameResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<HostnameResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[13]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public HostnameResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public HostnameResponse(HostnameResponse other) : this()
        {
            hostname_ = other.hostname_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public HostnameResponse Clone()
        {
            return new HostnameResponse(this);
        }

        public const int HostnameFieldNumber = 1;
        private string hostname_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Hostname
        {
            get { return hostname_; }
            set
            {
                hostname_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as HostnameResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(HostnameResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Hostname != other.Hostname) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Hostname.Length != 0) hash ^= Hostname.GetHashCode();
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
            if (Hostname.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Hostname);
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
            if (Hostname.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Hostname);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(HostnameResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Hostname.Length != 0)
            {
                Hostname = other.Hostname;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Hostname = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class FrameworkRequest : IMessage<FrameworkRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<FrameworkRequest> _parser = new MessageParser<FrameworkRequest>(() => new FrameworkRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<FrameworkRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[14]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public FrameworkRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public FrameworkRequest(FrameworkRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public FrameworkRequest Clone()
        {
            return new FrameworkRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as FrameworkRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(FrameworkRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(FrameworkRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class FrameworkResponse : IMessage<FrameworkResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<FrameworkResponse> _parser = new MessageParser<FrameworkResponse>(() => new FrameworkResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<FrameworkResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[15]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public FrameworkResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public FrameworkResponse(FrameworkResponse other) : this()
        {
            version_ = other.version_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public FrameworkResponse Clone()
        {
            return new FrameworkResponse(this);
        }

        public const int VersionFieldNumber = 1;
        private string version_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Version
        {
            get { return version_; }
            set
            {
                version_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as FrameworkResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(FrameworkResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Version != other.Version) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Version.Length != 0) hash ^= Version.GetHashCode();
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
            if (Version.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Version);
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
            if (Version.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Version);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(FrameworkResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Version.Length != 0)
            {
                Version = other.Version;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Version = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class AgentVersionRequest : IMessage<AgentVersionRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<AgentVersionRequest> _parser = new MessageParser<AgentVersionRequest>(() => new AgentVersionRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<AgentVersionRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[16]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AgentVersionRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AgentVersionRequest(AgentVersionRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AgentVersionRequest Clone()
        {
            return new AgentVersionRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as AgentVersionRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(AgentVersionRequest other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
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
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(AgentVersionRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class AgentVersionResponse : IMessage<AgentVersionResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<AgentVersionResponse> _parser = new MessageParser<AgentVersionResponse>(() => new AgentVersionResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<AgentVersionResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[17]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AgentVersionResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AgentVersionResponse(AgentVersionResponse other) : this()
        {
            version_ = other.version_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public AgentVersionResponse Clone()
        {
            return new AgentVersionResponse(this);
        }

        public const int VersionFieldNumber = 1;
        private string version_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Version
        {
            get { return version_; }
            set
            {
                version_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as AgentVersionResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(AgentVersionResponse other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Version != other.Version) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Version.Length != 0) hash ^= Version.GetHashCode();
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
            if (Version.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Version);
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
            if (Version.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Version);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(AgentVersionResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Version.Length != 0)
            {
                Version = other.Version;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Version = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class PackageUploadRequest : IMessage<PackageUploadRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<PackageUploadRequest> _parser = new MessageParser<PackageUploadRequest>(() => new PackageUploadRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<PackageUploadRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[18]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadRequest(PackageUploadRequest other) : this()
        {
            switch (other.PayloadCase)
            {
                case PayloadOneofCase.Header:
                    Header = other.Header.Clone();
                    break;
                case PayloadOneofCase.Chunk:
                    Chunk = other.Chunk.Clone();
                    break;
            }

            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadRequest Clone()
        {
            return new PackageUploadRequest(this);
        }

        public const int HeaderFieldNumber = 1;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadHeader Header
        {
            get { return payloadCase_ == PayloadOneofCase.Header ? (PackageUploadHeader) payload_ : null; }
            set
            {
                payload_ = value;
                payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.Header;
            }
        }

        public const int ChunkFieldNumber = 2;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadChunk Chunk
        {
            get { return payloadCase_ == PayloadOneofCase.Chunk ? (PackageUploadChunk) payload_ : null; }
            set
            {
                payload_ = value;
                payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.Chunk;
            }
        }

        private object payload_;
        public enum PayloadOneofCase
        {
            None = 0,
            Header = 1,
            Chunk = 2,
        }
        private PayloadOneofCase payloadCase_ = PayloadOneofCase.None;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PayloadOneofCase PayloadCase
        {
            get { return payloadCase_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearPayload()
        {
            payloadCase_ = PayloadOneofCase.None;
            payload_ = null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as PackageUploadRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(PackageUploadRequest other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (!object.Equals(Header, other.Header)) return false;
            if (!object.Equals(Chunk, other.Chunk)) return false;
            if (PayloadCase != other.PayloadCase) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (payloadCase_ == PayloadOneofCase.Header) hash ^= Header.GetHashCode();
            if (payloadCase_ == PayloadOneofCase.Chunk) hash ^= Chunk.GetHashCode();
            hash ^= (int) payloadCase_;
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
            if (payloadCase_ == PayloadOneofCase.Header)
            {
                output.WriteRawTag(10);
                output.WriteMessage(Header);
            }
            if (payloadCase_ == PayloadOneofCase.Chunk)
            {
                output.WriteRawTag(18);
                output.WriteMessage(Chunk);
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
            if (payloadCase_ == PayloadOneofCase.Header)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(Header);
            }
            if (payloadCase_ == PayloadOneofCase.Chunk)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(Chunk);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(PackageUploadRequest other)
        {
            if (other == null)
            {
                return;
            }
            switch (other.PayloadCase)
            {
                case PayloadOneofCase.Header:
                    if (Header == null)
                    {
                        Header = new PackageUploadHeader();
                    }
                    Header.MergeFrom(other.Header);
                    break;
                case PayloadOneofCase.Chunk:
                    if (Chunk == null)
                    {
                        Chunk = new PackageUploadChunk();
                    }
                    Chunk.MergeFrom(other.Chunk);
                    break;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        PackageUploadHeader subBuilder = new PackageUploadHeader();
                        if (payloadCase_ == PayloadOneofCase.Header)
                        {
                            subBuilder.MergeFrom(Header);
                        }
                        input.ReadMessage(subBuilder);
                        Header = subBuilder;
                        break;
                    }
                    case 18:
                    {
                        PackageUploadChunk subBuilder = new PackageUploadChunk();
                        if (payloadCase_ == PayloadOneofCase.Chunk)
                        {
                            subBuilder.MergeFrom(Chunk);
                        }
                        input.ReadMessage(subBuilder);
                        Chunk = subBuilder;
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class PackageUploadHeader : IMessage<PackageUploadHeader>
            , IBufferMessage
    {
        private static readonly MessageParser<PackageUploadHeader> _parser = new MessageParser<PackageUploadHeader>(() => new PackageUploadHeader());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<PackageUploadHeader> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[19]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadHeader()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadHeader(PackageUploadHeader other) : this()
        {
            thumbprint_ = other.thumbprint_;
            packageName_ = other.packageName_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            projectName_ = other.projectName_;
            totalSizeBytes_ = other.totalSizeBytes_;
            sha256Hex_ = other.sha256Hex_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadHeader Clone()
        {
            return new PackageUploadHeader(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageNameFieldNumber = 2;
        private string packageName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageName
        {
            get { return packageName_; }
            set
            {
                packageName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DeploymentIdFieldNumber = 3;
        private int deploymentId_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DeploymentId
        {
            get { return deploymentId_; }
            set
            {
                deploymentId_ = value;
            }
        }

        public const int ReleaseVersionFieldNumber = 4;
        private string releaseVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReleaseVersion
        {
            get { return releaseVersion_; }
            set
            {
                releaseVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ProjectNameFieldNumber = 5;
        private string projectName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProjectName
        {
            get { return projectName_; }
            set
            {
                projectName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int TotalSizeBytesFieldNumber = 6;
        private long totalSizeBytes_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long TotalSizeBytes
        {
            get { return totalSizeBytes_; }
            set
            {
                totalSizeBytes_ = value;
            }
        }

        public const int Sha256HexFieldNumber = 7;
        private string sha256Hex_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Sha256Hex
        {
            get { return sha256Hex_; }
            set
            {
                sha256Hex_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as PackageUploadHeader);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(PackageUploadHeader other)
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
            if (PackageName != other.PackageName) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ProjectName != other.ProjectName) return false;
            if (TotalSizeBytes != other.TotalSizeBytes) return false;
            if (Sha256Hex != other.Sha256Hex) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (PackageName.Length != 0) hash ^= PackageName.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
            if (TotalSizeBytes != 0L) hash ^= TotalSizeBytes.GetHashCode();
            if (Sha256Hex.Length != 0) hash ^= Sha256Hex.GetHashCode();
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
            if (PackageName.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(PackageName);
            }
            if (DeploymentId != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(ProjectName);
            }
            if (TotalSizeBytes != 0L)
            {
                output.WriteRawTag(48);
                output.WriteInt64(TotalSizeBytes);
            }
            if (Sha256Hex.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(Sha256Hex);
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
            if (PackageName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageName);
            }
            if (DeploymentId != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (TotalSizeBytes != 0L)
            {
                size += 1 + CodedOutputStream.ComputeInt64Size(TotalSizeBytes);
            }
            if (Sha256Hex.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Sha256Hex);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(PackageUploadHeader other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
            }
            if (other.PackageName.Length != 0)
            {
                PackageName = other.PackageName;
            }
            if (other.DeploymentId != 0)
            {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0)
            {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ProjectName.Length != 0)
            {
                ProjectName = other.ProjectName;
            }
            if (other.TotalSizeBytes != 0L)
            {
                TotalSizeBytes = other.TotalSizeBytes;
            }
            if (other.Sha256Hex.Length != 0)
            {
                Sha256Hex = other.Sha256Hex;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                    case 18:
                    {
                        PackageName = input.ReadString();
                        break;
                    }
                    case 24:
                    {
                        DeploymentId = input.ReadInt32();
                        break;
                    }
                    case 34:
                    {
                        ReleaseVersion = input.ReadString();
                        break;
                    }
                    case 42:
                    {
                        ProjectName = input.ReadString();
                        break;
                    }
                    case 48:
                    {
                        TotalSizeBytes = input.ReadInt64();
                        break;
                    }
                    case 58:
                    {
                        Sha256Hex = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class PackageUploadChunk : IMessage<PackageUploadChunk>
            , IBufferMessage
    {
        private static readonly MessageParser<PackageUploadChunk> _parser = new MessageParser<PackageUploadChunk>(() => new PackageUploadChunk());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<PackageUploadChunk> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[20]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadChunk()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadChunk(PackageUploadChunk other) : this()
        {
            data_ = other.data_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadChunk Clone()
        {
            return new PackageUploadChunk(this);
        }

        public const int DataFieldNumber = 1;
        private ByteString data_ = ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ByteString Data
        {
            get { return data_; }
            set
            {
                data_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as PackageUploadChunk);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(PackageUploadChunk other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Data != other.Data) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Data.Length != 0) hash ^= Data.GetHashCode();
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
            if (Data.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteBytes(Data);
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
            if (Data.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeBytesSize(Data);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(PackageUploadChunk other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Data.Length != 0)
            {
                Data = other.Data;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Data = input.ReadBytes();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class PackageUploadResponse : IMessage<PackageUploadResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<PackageUploadResponse> _parser = new MessageParser<PackageUploadResponse>(() => new PackageUploadResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<PackageUploadResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[21]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadResponse(PackageUploadResponse other) : this()
        {
            success_ = other.success_;
            errorMessage_ = other.errorMessage_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageUploadResponse Clone()
        {
            return new PackageUploadResponse(this);
        }

        public const int SuccessFieldNumber = 1;
        private bool success_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set
            {
                success_ = value;
            }
        }

        public const int ErrorMessageFieldNumber = 2;
        private string errorMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set
            {
                errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as PackageUploadResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(PackageUploadResponse other)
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
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Success != false) hash ^= Success.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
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
            if (Success != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(Success);
            }
            if (ErrorMessage.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(ErrorMessage);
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
            if (Success != false)
            {
                size += 1 + 1;
            }
            if (ErrorMessage.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ErrorMessage);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(PackageUploadResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success != false)
            {
                Success = other.Success;
            }
            if (other.ErrorMessage.Length != 0)
            {
                ErrorMessage = other.ErrorMessage;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Success = input.ReadBool();
                        break;
                    }
                    case 18:
                    {
                        ErrorMessage = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class PackageExtractRequest : IMessage<PackageExtractRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<PackageExtractRequest> _parser = new MessageParser<PackageExtractRequest>(() => new PackageExtractRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<PackageExtractRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[22]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageExtractRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageExtractRequest(PackageExtractRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            packageName_ = other.packageName_;
            packageIdentifier_ = other.packageIdentifier_;
            packageVersion_ = other.packageVersion_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            projectName_ = other.projectName_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageExtractRequest Clone()
        {
            return new PackageExtractRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageNameFieldNumber = 2;
        private string packageName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageName
        {
            get { return packageName_; }
            set
            {
                packageName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageIdentifierFieldNumber = 3;
        private string packageIdentifier_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageIdentifier
        {
            get { return packageIdentifier_; }
            set
            {
                packageIdentifier_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageVersionFieldNumber = 4;
        private string packageVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageVersion
        {
            get { return packageVersion_; }
            set
            {
                packageVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DeploymentIdFieldNumber = 5;
        private int deploymentId_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DeploymentId
        {
            get { return deploymentId_; }
            set
            {
                deploymentId_ = value;
            }
        }

        public const int ReleaseVersionFieldNumber = 6;
        private string releaseVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReleaseVersion
        {
            get { return releaseVersion_; }
            set
            {
                releaseVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ProjectNameFieldNumber = 7;
        private string projectName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProjectName
        {
            get { return projectName_; }
            set
            {
                projectName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as PackageExtractRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(PackageExtractRequest other)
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
            if (PackageName != other.PackageName) return false;
            if (PackageIdentifier != other.PackageIdentifier) return false;
            if (PackageVersion != other.PackageVersion) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ProjectName != other.ProjectName) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (PackageName.Length != 0) hash ^= PackageName.GetHashCode();
            if (PackageIdentifier.Length != 0) hash ^= PackageIdentifier.GetHashCode();
            if (PackageVersion.Length != 0) hash ^= PackageVersion.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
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
            if (PackageName.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(PackageVersion);
            }
            if (DeploymentId != 0)
            {
                output.WriteRawTag(40);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(ProjectName);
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
            if (PackageName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageVersion);
            }
            if (DeploymentId != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(PackageExtractRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
            }
            if (other.PackageName.Length != 0)
            {
                PackageName = other.PackageName;
            }
            if (other.PackageIdentifier.Length != 0)
            {
                PackageIdentifier = other.PackageIdentifier;
            }
            if (other.PackageVersion.Length != 0)
            {
                PackageVersion = other.PackageVersion;
            }
            if (other.DeploymentId != 0)
            {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0)
            {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ProjectName.Length != 0)
            {
                ProjectName = other.ProjectName;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                    case 18:
                    {
                        PackageName = input.ReadString();
                        break;
                    }
                    case 26:
                    {
                        PackageIdentifier = input.ReadString();
                        break;
                    }
                    case 34:
                    {
                        PackageVersion = input.ReadString();
                        break;
                    }
                    case 40:
                    {
                        DeploymentId = input.ReadInt32();
                        break;
                    }
                    case 50:
                    {
                        ReleaseVersion = input.ReadString();
                        break;
                    }
                    case 58:
                    {
                        ProjectName = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class PackageExtractResponse : IMessage<PackageExtractResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<PackageExtractResponse> _parser = new MessageParser<PackageExtractResponse>(() => new PackageExtractResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<PackageExtractResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[23]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageExtractResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageExtractResponse(PackageExtractResponse other) : this()
        {
            success_ = other.success_;
            filesExtracted_ = other.filesExtracted_;
            errorMessage_ = other.errorMessage_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackageExtractResponse Clone()
        {
            return new PackageExtractResponse(this);
        }

        public const int SuccessFieldNumber = 1;
        private bool success_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set
            {
                success_ = value;
            }
        }

        public const int FilesExtractedFieldNumber = 2;
        private int filesExtracted_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int FilesExtracted
        {
            get { return filesExtracted_; }
            set
            {
                filesExtracted_ = value;
            }
        }

        public const int ErrorMessageFieldNumber = 3;
        private string errorMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set
            {
                errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as PackageExtractResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(PackageExtractResponse other)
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
            if (FilesExtracted != other.FilesExtracted) return false;
            if (ErrorMessage != other.ErrorMessage) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Success != false) hash ^= Success.GetHashCode();
            if (FilesExtracted != 0) hash ^= FilesExtracted.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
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
            if (Success != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(Success);
            }
            if (FilesExtracted != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(FilesExtracted);
            }
            if (ErrorMessage.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(ErrorMessage);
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
            if (Success != false)
            {
                size += 1 + 1;
            }
            if (FilesExtracted != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(FilesExtracted);
            }
            if (ErrorMessage.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ErrorMessage);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(PackageExtractResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success != false)
            {
                Success = other.Success;
            }
            if (other.FilesExtracted != 0)
            {
                FilesExtracted = other.FilesExtracted;
            }
            if (other.ErrorMessage.Length != 0)
            {
                ErrorMessage = other.ErrorMessage;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Success = input.ReadBool();
                        break;
                    }
                    case 16:
                    {
                        FilesExtracted = input.ReadInt32();
                        break;
                    }
                    case 26:
                    {
                        ErrorMessage = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class VariableSubstitutionRequest : IMessage<VariableSubstitutionRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<VariableSubstitutionRequest> _parser = new MessageParser<VariableSubstitutionRequest>(() => new VariableSubstitutionRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<VariableSubstitutionRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[24]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VariableSubstitutionRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VariableSubstitutionRequest(VariableSubstitutionRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            variableSnapshot_ = other.variableSnapshot_;
            decryptionKey_ = other.decryptionKey_;
            targetFiles_ = other.targetFiles_;
            packageName_ = other.packageName_;
            packageIdentifier_ = other.packageIdentifier_;
            packageVersion_ = other.packageVersion_;
            targetEnvironment_ = other.targetEnvironment_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            projectName_ = other.projectName_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VariableSubstitutionRequest Clone()
        {
            return new VariableSubstitutionRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int VariableSnapshotFieldNumber = 2;
        private string variableSnapshot_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string VariableSnapshot
        {
            get { return variableSnapshot_; }
            set
            {
                variableSnapshot_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DecryptionKeyFieldNumber = 3;
        private string decryptionKey_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string DecryptionKey
        {
            get { return decryptionKey_; }
            set
            {
                decryptionKey_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int TargetFilesFieldNumber = 4;
        private string targetFiles_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string TargetFiles
        {
            get { return targetFiles_; }
            set
            {
                targetFiles_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageNameFieldNumber = 5;
        private string packageName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageName
        {
            get { return packageName_; }
            set
            {
                packageName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageIdentifierFieldNumber = 6;
        private string packageIdentifier_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageIdentifier
        {
            get { return packageIdentifier_; }
            set
            {
                packageIdentifier_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageVersionFieldNumber = 7;
        private string packageVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageVersion
        {
            get { return packageVersion_; }
            set
            {
                packageVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int TargetEnvironmentFieldNumber = 8;
        private int targetEnvironment_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int TargetEnvironment
        {
            get { return targetEnvironment_; }
            set
            {
                targetEnvironment_ = value;
            }
        }

        public const int DeploymentIdFieldNumber = 9;
        private int deploymentId_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DeploymentId
        {
            get { return deploymentId_; }
            set
            {
                deploymentId_ = value;
            }
        }

        public const int ReleaseVersionFieldNumber = 10;
        private string releaseVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReleaseVersion
        {
            get { return releaseVersion_; }
            set
            {
                releaseVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ProjectNameFieldNumber = 11;
        private string projectName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProjectName
        {
            get { return projectName_; }
            set
            {
                projectName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as VariableSubstitutionRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(VariableSubstitutionRequest other)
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
            if (VariableSnapshot != other.VariableSnapshot) return false;
            if (DecryptionKey != other.DecryptionKey) return false;
            if (TargetFiles != other.TargetFiles) return false;
            if (PackageName != other.PackageName) return false;
            if (PackageIdentifier != other.PackageIdentifier) return false;
            if (PackageVersion != other.PackageVersion) return false;
            if (TargetEnvironment != other.TargetEnvironment) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ProjectName != other.ProjectName) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (VariableSnapshot.Length != 0) hash ^= VariableSnapshot.GetHashCode();
            if (DecryptionKey.Length != 0) hash ^= DecryptionKey.GetHashCode();
            if (TargetFiles.Length != 0) hash ^= TargetFiles.GetHashCode();
            if (PackageName.Length != 0) hash ^= PackageName.GetHashCode();
            if (PackageIdentifier.Length != 0) hash ^= PackageIdentifier.GetHashCode();
            if (PackageVersion.Length != 0) hash ^= PackageVersion.GetHashCode();
            if (TargetEnvironment != 0) hash ^= TargetEnvironment.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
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
            if (VariableSnapshot.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(VariableSnapshot);
            }
            if (DecryptionKey.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(DecryptionKey);
            }
            if (TargetFiles.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(TargetFiles);
            }
            if (PackageName.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(PackageVersion);
            }
            if (TargetEnvironment != 0)
            {
                output.WriteRawTag(64);
                output.WriteInt32(TargetEnvironment);
            }
            if (DeploymentId != 0)
            {
                output.WriteRawTag(72);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                output.WriteRawTag(82);
                output.WriteString(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                output.WriteRawTag(90);
                output.WriteString(ProjectName);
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
            if (VariableSnapshot.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(VariableSnapshot);
            }
            if (DecryptionKey.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(DecryptionKey);
            }
            if (TargetFiles.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(TargetFiles);
            }
            if (PackageName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageVersion);
            }
            if (TargetEnvironment != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(TargetEnvironment);
            }
            if (DeploymentId != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(VariableSubstitutionRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
            }
            if (other.VariableSnapshot.Length != 0)
            {
                VariableSnapshot = other.VariableSnapshot;
            }
            if (other.DecryptionKey.Length != 0)
            {
                DecryptionKey = other.DecryptionKey;
            }
            if (other.TargetFiles.Length != 0)
            {
                TargetFiles = other.TargetFiles;
            }
            if (other.PackageName.Length != 0)
            {
                PackageName = other.PackageName;
            }
            if (other.PackageIdentifier.Length != 0)
            {
                PackageIdentifier = other.PackageIdentifier;
            }
            if (other.PackageVersion.Length != 0)
            {
                PackageVersion = other.PackageVersion;
            }
            if (other.TargetEnvironment != 0)
            {
                TargetEnvironment = other.TargetEnvironment;
            }
            if (other.DeploymentId != 0)
            {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0)
            {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ProjectName.Length != 0)
            {
                ProjectName = other.ProjectName;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                    case 18:
                    {
                        VariableSnapshot = input.ReadString();
                        break;
                    }
                    case 26:
                    {
                        DecryptionKey = input.ReadString();
                        break;
                    }
                    case 34:
                    {
                        TargetFiles = input.ReadString();
                        break;
                    }
                    case 42:
                    {
                        PackageName = input.ReadString();
                        break;
                    }
                    case 50:
                    {
                        PackageIdentifier = input.ReadString();
                        break;
                    }
                    case 58:
                    {
                        PackageVersion = input.ReadString();
                        break;
                    }
                    case 64:
                    {
                        TargetEnvironment = input.ReadInt32();
                        break;
                    }
                    case 72:
                    {
                        DeploymentId = input.ReadInt32();
                        break;
                    }
                    case 82:
                    {
                        ReleaseVersion = input.ReadString();
                        break;
                    }
                    case 90:
                    {
                        ProjectName = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class VariableSubstitutionResponse : IMessage<VariableSubstitutionResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<VariableSubstitutionResponse> _parser = new MessageParser<VariableSubstitutionResponse>(() => new VariableSubstitutionResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<VariableSubstitutionResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[25]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VariableSubstitutionResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VariableSubstitutionResponse(VariableSubstitutionResponse other) : this()
        {
            success_ = other.success_;
            filesProcessed_ = other.filesProcessed_;
            errorMessage_ = other.errorMessage_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public VariableSubstitutionResponse Clone()
        {
            return new VariableSubstitutionResponse(this);
        }

        public const int SuccessFieldNumber = 1;
        private bool success_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set
            {
                success_ = value;
            }
        }

        public const int FilesProcessedFieldNumber = 2;
        private int filesProcessed_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int FilesProcessed
        {
            get { return filesProcessed_; }
            set
            {
                filesProcessed_ = value;
            }
        }

        public const int ErrorMessageFieldNumber = 3;
        private string errorMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set
            {
                errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as VariableSubstitutionResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(VariableSubstitutionResponse other)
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
            if (FilesProcessed != other.FilesProcessed) return false;
            if (ErrorMessage != other.ErrorMessage) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Success != false) hash ^= Success.GetHashCode();
            if (FilesProcessed != 0) hash ^= FilesProcessed.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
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
            if (Success != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(Success);
            }
            if (FilesProcessed != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(FilesProcessed);
            }
            if (ErrorMessage.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(ErrorMessage);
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
            if (Success != false)
            {
                size += 1 + 1;
            }
            if (FilesProcessed != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(FilesProcessed);
            }
            if (ErrorMessage.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ErrorMessage);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(VariableSubstitutionResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success != false)
            {
                Success = other.Success;
            }
            if (other.FilesProcessed != 0)
            {
                FilesProcessed = other.FilesProcessed;
            }
            if (other.ErrorMessage.Length != 0)
            {
                ErrorMessage = other.ErrorMessage;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Success = input.ReadBool();
                        break;
                    }
                    case 16:
                    {
                        FilesProcessed = input.ReadInt32();
                        break;
                    }
                    case 26:
                    {
                        ErrorMessage = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class SetIISPropertiesRequest : IMessage<SetIISPropertiesRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<SetIISPropertiesRequest> _parser = new MessageParser<SetIISPropertiesRequest>(() => new SetIISPropertiesRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<SetIISPropertiesRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[26]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SetIISPropertiesRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SetIISPropertiesRequest(SetIISPropertiesRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            packageName_ = other.packageName_;
            packageIdentifier_ = other.packageIdentifier_;
            packageVersion_ = other.packageVersion_;
            actionProperties_ = other.actionProperties_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            projectName_ = other.projectName_;
            timeoutSecondsPerPhase_ = other.timeoutSecondsPerPhase_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SetIISPropertiesRequest Clone()
        {
            return new SetIISPropertiesRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageNameFieldNumber = 2;
        private string packageName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageName
        {
            get { return packageName_; }
            set
            {
                packageName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageIdentifierFieldNumber = 3;
        private string packageIdentifier_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageIdentifier
        {
            get { return packageIdentifier_; }
            set
            {
                packageIdentifier_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageVersionFieldNumber = 4;
        private string packageVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageVersion
        {
            get { return packageVersion_; }
            set
            {
                packageVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ActionPropertiesFieldNumber = 5;
        private string actionProperties_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ActionProperties
        {
            get { return actionProperties_; }
            set
            {
                actionProperties_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DeploymentIdFieldNumber = 6;
        private int deploymentId_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DeploymentId
        {
            get { return deploymentId_; }
            set
            {
                deploymentId_ = value;
            }
        }

        public const int ReleaseVersionFieldNumber = 7;
        private string releaseVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReleaseVersion
        {
            get { return releaseVersion_; }
            set
            {
                releaseVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ProjectNameFieldNumber = 8;
        private string projectName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProjectName
        {
            get { return projectName_; }
            set
            {
                projectName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int TimeoutSecondsPerPhaseFieldNumber = 9;
        private int timeoutSecondsPerPhase_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int TimeoutSecondsPerPhase
        {
            get { return timeoutSecondsPerPhase_; }
            set
            {
                timeoutSecondsPerPhase_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as SetIISPropertiesRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(SetIISPropertiesRequest other)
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
            if (PackageName != other.PackageName) return false;
            if (PackageIdentifier != other.PackageIdentifier) return false;
            if (PackageVersion != other.PackageVersion) return false;
            if (ActionProperties != other.ActionProperties) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ProjectName != other.ProjectName) return false;
            if (TimeoutSecondsPerPhase != other.TimeoutSecondsPerPhase) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (PackageName.Length != 0) hash ^= PackageName.GetHashCode();
            if (PackageIdentifier.Length != 0) hash ^= PackageIdentifier.GetHashCode();
            if (PackageVersion.Length != 0) hash ^= PackageVersion.GetHashCode();
            if (ActionProperties.Length != 0) hash ^= ActionProperties.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
            if (TimeoutSecondsPerPhase != 0) hash ^= TimeoutSecondsPerPhase.GetHashCode();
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
            if (PackageName.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(PackageVersion);
            }
            if (ActionProperties.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(ActionProperties);
            }
            if (DeploymentId != 0)
            {
                output.WriteRawTag(48);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                output.WriteRawTag(66);
                output.WriteString(ProjectName);
            }
            if (TimeoutSecondsPerPhase != 0)
            {
                output.WriteRawTag(72);
                output.WriteInt32(TimeoutSecondsPerPhase);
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
            if (PackageName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageVersion);
            }
            if (ActionProperties.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ActionProperties);
            }
            if (DeploymentId != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (TimeoutSecondsPerPhase != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(TimeoutSecondsPerPhase);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(SetIISPropertiesRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
            }
            if (other.PackageName.Length != 0)
            {
                PackageName = other.PackageName;
            }
            if (other.PackageIdentifier.Length != 0)
            {
                PackageIdentifier = other.PackageIdentifier;
            }
            if (other.PackageVersion.Length != 0)
            {
                PackageVersion = other.PackageVersion;
            }
            if (other.ActionProperties.Length != 0)
            {
                ActionProperties = other.ActionProperties;
            }
            if (other.DeploymentId != 0)
            {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0)
            {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ProjectName.Length != 0)
            {
                ProjectName = other.ProjectName;
            }
            if (other.TimeoutSecondsPerPhase != 0)
            {
                TimeoutSecondsPerPhase = other.TimeoutSecondsPerPhase;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                    case 18:
                    {
                        PackageName = input.ReadString();
                        break;
                    }
                    case 26:
                    {
                        PackageIdentifier = input.ReadString();
                        break;
                    }
                    case 34:
                    {
                        PackageVersion = input.ReadString();
                        break;
                    }
                    case 42:
                    {
                        ActionProperties = input.ReadString();
                        break;
                    }
                    case 48:
                    {
                        DeploymentId = input.ReadInt32();
                        break;
                    }
                    case 58:
                    {
                        ReleaseVersion = input.ReadString();
                        break;
                    }
                    case 66:
                    {
                        ProjectName = input.ReadString();
                        break;
                    }
                    case 72:
                    {
                        TimeoutSecondsPerPhase = input.ReadInt32();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class SetIISPropertiesResponse : IMessage<SetIISPropertiesResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<SetIISPropertiesResponse> _parser = new MessageParser<SetIISPropertiesResponse>(() => new SetIISPropertiesResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<SetIISPropertiesResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[27]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SetIISPropertiesResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SetIISPropertiesResponse(SetIISPropertiesResponse other) : this()
        {
            success_ = other.success_;
            errorMessage_ = other.errorMessage_;
            successMessage_ = other.successMessage_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SetIISPropertiesResponse Clone()
        {
            return new SetIISPropertiesResponse(this);
        }

        public const int SuccessFieldNumber = 1;
        private bool success_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set
            {
                success_ = value;
            }
        }

        public const int ErrorMessageFieldNumber = 2;
        private string errorMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set
            {
                errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int SuccessMessageFieldNumber = 3;
        private string successMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string SuccessMessage
        {
            get { return successMessage_; }
            set
            {
                successMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as SetIISPropertiesResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(SetIISPropertiesResponse other)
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
            if (Success != false) hash ^= Success.GetHashCode();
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
            if (Success != false)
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
            if (Success != false)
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
        public void MergeFrom(SetIISPropertiesResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success != false)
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Success = input.ReadBool();
                        break;
                    }
                    case 18:
                    {
                        ErrorMessage = input.ReadString();
                        break;
                    }
                    case 26:
                    {
                        SuccessMessage = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class InstallCertificateRequest : IMessage<InstallCertificateRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<InstallCertificateRequest> _parser = new MessageParser<InstallCertificateRequest>(() => new InstallCertificateRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<InstallCertificateRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[28]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InstallCertificateRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InstallCertificateRequest(InstallCertificateRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            certificateData_ = other.certificateData_;
            certificatePassword_ = other.certificatePassword_;
            certificateFormat_ = other.certificateFormat_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            projectName_ = other.projectName_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InstallCertificateRequest Clone()
        {
            return new InstallCertificateRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int CertificateDataFieldNumber = 2;
        private ByteString certificateData_ = ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ByteString CertificateData
        {
            get { return certificateData_; }
            set
            {
                certificateData_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int CertificatePasswordFieldNumber = 3;
        private string certificatePassword_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string CertificatePassword
        {
            get { return certificatePassword_; }
            set
            {
                certificatePassword_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int CertificateFormatFieldNumber = 4;
        private string certificateFormat_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string CertificateFormat
        {
            get { return certificateFormat_; }
            set
            {
                certificateFormat_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DeploymentIdFieldNumber = 5;
        private int deploymentId_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DeploymentId
        {
            get { return deploymentId_; }
            set
            {
                deploymentId_ = value;
            }
        }

        public const int ReleaseVersionFieldNumber = 6;
        private string releaseVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReleaseVersion
        {
            get { return releaseVersion_; }
            set
            {
                releaseVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ProjectNameFieldNumber = 7;
        private string projectName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProjectName
        {
            get { return projectName_; }
            set
            {
                projectName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as InstallCertificateRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(InstallCertificateRequest other)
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
            if (CertificateData != other.CertificateData) return false;
            if (CertificatePassword != other.CertificatePassword) return false;
            if (CertificateFormat != other.CertificateFormat) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ProjectName != other.ProjectName) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (CertificateData.Length != 0) hash ^= CertificateData.GetHashCode();
            if (CertificatePassword.Length != 0) hash ^= CertificatePassword.GetHashCode();
            if (CertificateFormat.Length != 0) hash ^= CertificateFormat.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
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
            if (CertificateData.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteBytes(CertificateData);
            }
            if (CertificatePassword.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(CertificatePassword);
            }
            if (CertificateFormat.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(CertificateFormat);
            }
            if (DeploymentId != 0)
            {
                output.WriteRawTag(40);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(ProjectName);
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
            if (CertificateData.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeBytesSize(CertificateData);
            }
            if (CertificatePassword.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(CertificatePassword);
            }
            if (CertificateFormat.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(CertificateFormat);
            }
            if (DeploymentId != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(InstallCertificateRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
            }
            if (other.CertificateData.Length != 0)
            {
                CertificateData = other.CertificateData;
            }
            if (other.CertificatePassword.Length != 0)
            {
                CertificatePassword = other.CertificatePassword;
            }
            if (other.CertificateFormat.Length != 0)
            {
                CertificateFormat = other.CertificateFormat;
            }
            if (other.DeploymentId != 0)
            {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0)
            {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ProjectName.Length != 0)
            {
                ProjectName = other.ProjectName;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                    case 18:
                    {
                        CertificateData = input.ReadBytes();
                        break;
                    }
                    case 26:
                    {
                        CertificatePassword = input.ReadString();
                        break;
                    }
                    case 34:
                    {
                        CertificateFormat = input.ReadString();
                        break;
                    }
                    case 40:
                    {
                        DeploymentId = input.ReadInt32();
                        break;
                    }
                    case 50:
                    {
                        ReleaseVersion = input.ReadString();
                        break;
                    }
                    case 58:
                    {
                        ProjectName = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class InstallCertificateResponse : IMessage<InstallCertificateResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<InstallCertificateResponse> _parser = new MessageParser<InstallCertificateResponse>(() => new InstallCertificateResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<InstallCertificateResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[29]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InstallCertificateResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InstallCertificateResponse(InstallCertificateResponse other) : this()
        {
            success_ = other.success_;
            errorMessage_ = other.errorMessage_;
            installedThumbprint_ = other.installedThumbprint_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public InstallCertificateResponse Clone()
        {
            return new InstallCertificateResponse(this);
        }

        public const int SuccessFieldNumber = 1;
        private bool success_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set
            {
                success_ = value;
            }
        }

        public const int ErrorMessageFieldNumber = 2;
        private string errorMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set
            {
                errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int InstalledThumbprintFieldNumber = 3;
        private string installedThumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string InstalledThumbprint
        {
            get { return installedThumbprint_; }
            set
            {
                installedThumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as InstallCertificateResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(InstallCertificateResponse other)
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
            if (InstalledThumbprint != other.InstalledThumbprint) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Success != false) hash ^= Success.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
            if (InstalledThumbprint.Length != 0) hash ^= InstalledThumbprint.GetHashCode();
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
            if (Success != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(Success);
            }
            if (ErrorMessage.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(ErrorMessage);
            }
            if (InstalledThumbprint.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(InstalledThumbprint);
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
            if (Success != false)
            {
                size += 1 + 1;
            }
            if (ErrorMessage.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ErrorMessage);
            }
            if (InstalledThumbprint.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(InstalledThumbprint);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(InstallCertificateResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success != false)
            {
                Success = other.Success;
            }
            if (other.ErrorMessage.Length != 0)
            {
                ErrorMessage = other.ErrorMessage;
            }
            if (other.InstalledThumbprint.Length != 0)
            {
                InstalledThumbprint = other.InstalledThumbprint;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Success = input.ReadBool();
                        break;
                    }
                    case 18:
                    {
                        ErrorMessage = input.ReadString();
                        break;
                    }
                    case 26:
                    {
                        InstalledThumbprint = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ConfigTransformRequest : IMessage<ConfigTransformRequest>
            , IBufferMessage
    {
        private static readonly MessageParser<ConfigTransformRequest> _parser = new MessageParser<ConfigTransformRequest>(() => new ConfigTransformRequest());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ConfigTransformRequest> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[32]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ConfigTransformRequest()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ConfigTransformRequest(ConfigTransformRequest other) : this()
        {
            thumbprint_ = other.thumbprint_;
            environmentName_ = other.environmentName_;
            autoRunTransforms_ = other.autoRunTransforms_;
            additionalTransforms_ = other.additionalTransforms_;
            packageName_ = other.packageName_;
            packageIdentifier_ = other.packageIdentifier_;
            packageVersion_ = other.packageVersion_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            projectName_ = other.projectName_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ConfigTransformRequest Clone()
        {
            return new ConfigTransformRequest(this);
        }

        public const int ThumbprintFieldNumber = 1;
        private string thumbprint_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Thumbprint
        {
            get { return thumbprint_; }
            set
            {
                thumbprint_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int EnvironmentNameFieldNumber = 2;
        private string environmentName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string EnvironmentName
        {
            get { return environmentName_; }
            set
            {
                environmentName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int AutoRunTransformsFieldNumber = 3;
        private bool autoRunTransforms_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool AutoRunTransforms
        {
            get { return autoRunTransforms_; }
            set
            {
                autoRunTransforms_ = value;
            }
        }

        public const int AdditionalTransformsFieldNumber = 4;
        private string additionalTransforms_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string AdditionalTransforms
        {
            get { return additionalTransforms_; }
            set
            {
                additionalTransforms_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageNameFieldNumber = 5;
        private string packageName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageName
        {
            get { return packageName_; }
            set
            {
                packageName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageIdentifierFieldNumber = 6;
        private string packageIdentifier_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageIdentifier
        {
            get { return packageIdentifier_; }
            set
            {
                packageIdentifier_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int PackageVersionFieldNumber = 7;
        private string packageVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PackageVersion
        {
            get { return packageVersion_; }
            set
            {
                packageVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DeploymentIdFieldNumber = 8;
        private int deploymentId_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int DeploymentId
        {
            get { return deploymentId_; }
            set
            {
                deploymentId_ = value;
            }
        }

        public const int ReleaseVersionFieldNumber = 9;
        private string releaseVersion_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReleaseVersion
        {
            get { return releaseVersion_; }
            set
            {
                releaseVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ProjectNameFieldNumber = 10;
        private string projectName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProjectName
        {
            get { return projectName_; }
            set
            {
                projectName_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ConfigTransformRequest);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ConfigTransformRequest other)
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
            if (EnvironmentName != other.EnvironmentName) return false;
            if (AutoRunTransforms != other.AutoRunTransforms) return false;
            if (AdditionalTransforms != other.AdditionalTransforms) return false;
            if (PackageName != other.PackageName) return false;
            if (PackageIdentifier != other.PackageIdentifier) return false;
            if (PackageVersion != other.PackageVersion) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ProjectName != other.ProjectName) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (EnvironmentName.Length != 0) hash ^= EnvironmentName.GetHashCode();
            if (AutoRunTransforms != false) hash ^= AutoRunTransforms.GetHashCode();
            if (AdditionalTransforms.Length != 0) hash ^= AdditionalTransforms.GetHashCode();
            if (PackageName.Length != 0) hash ^= PackageName.GetHashCode();
            if (PackageIdentifier.Length != 0) hash ^= PackageIdentifier.GetHashCode();
            if (PackageVersion.Length != 0) hash ^= PackageVersion.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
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
            if (EnvironmentName.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(EnvironmentName);
            }
            if (AutoRunTransforms != false)
            {
                output.WriteRawTag(24);
                output.WriteBool(AutoRunTransforms);
            }
            if (AdditionalTransforms.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(AdditionalTransforms);
            }
            if (PackageName.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(PackageVersion);
            }
            if (DeploymentId != 0)
            {
                output.WriteRawTag(64);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                output.WriteRawTag(74);
                output.WriteString(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                output.WriteRawTag(82);
                output.WriteString(ProjectName);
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
            if (EnvironmentName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(EnvironmentName);
            }
            if (AutoRunTransforms != false)
            {
                size += 1 + 1;
            }
            if (AdditionalTransforms.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(AdditionalTransforms);
            }
            if (PackageName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageName);
            }
            if (PackageIdentifier.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageIdentifier);
            }
            if (PackageVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(PackageVersion);
            }
            if (DeploymentId != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ProjectName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ConfigTransformRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Thumbprint.Length != 0)
            {
                Thumbprint = other.Thumbprint;
            }
            if (other.EnvironmentName.Length != 0)
            {
                EnvironmentName = other.EnvironmentName;
            }
            if (other.AutoRunTransforms != false)
            {
                AutoRunTransforms = other.AutoRunTransforms;
            }
            if (other.AdditionalTransforms.Length != 0)
            {
                AdditionalTransforms = other.AdditionalTransforms;
            }
            if (other.PackageName.Length != 0)
            {
                PackageName = other.PackageName;
            }
            if (other.PackageIdentifier.Length != 0)
            {
                PackageIdentifier = other.PackageIdentifier;
            }
            if (other.PackageVersion.Length != 0)
            {
                PackageVersion = other.PackageVersion;
            }
            if (other.DeploymentId != 0)
            {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0)
            {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ProjectName.Length != 0)
            {
                ProjectName = other.ProjectName;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                    {
                        Thumbprint = input.ReadString();
                        break;
                    }
                    case 18:
                    {
                        EnvironmentName = input.ReadString();
                        break;
                    }
                    case 24:
                    {
                        AutoRunTransforms = input.ReadBool();
                        break;
                    }
                    case 34:
                    {
                        AdditionalTransforms = input.ReadString();
                        break;
                    }
                    case 42:
                    {
                        PackageName = input.ReadString();
                        break;
                    }
                    case 50:
                    {
                        PackageIdentifier = input.ReadString();
                        break;
                    }
                    case 58:
                    {
                        PackageVersion = input.ReadString();
                        break;
                    }
                    case 64:
                    {
                        DeploymentId = input.ReadInt32();
                        break;
                    }
                    case 74:
                    {
                        ReleaseVersion = input.ReadString();
                        break;
                    }
                    case 82:
                    {
                        ProjectName = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ConfigTransformResponse : IMessage<ConfigTransformResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<ConfigTransformResponse> _parser = new MessageParser<ConfigTransformResponse>(() => new ConfigTransformResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ConfigTransformResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[33]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ConfigTransformResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ConfigTransformResponse(ConfigTransformResponse other) : this()
        {
            success_ = other.success_;
            filesTransformed_ = other.filesTransformed_;
            errorMessage_ = other.errorMessage_;
            details_ = other.details_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ConfigTransformResponse Clone()
        {
            return new ConfigTransformResponse(this);
        }

        public const int SuccessFieldNumber = 1;
        private bool success_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set
            {
                success_ = value;
            }
        }

        public const int FilesTransformedFieldNumber = 2;
        private int filesTransformed_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int FilesTransformed
        {
            get { return filesTransformed_; }
            set
            {
                filesTransformed_ = value;
            }
        }

        public const int ErrorMessageFieldNumber = 3;
        private string errorMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set
            {
                errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DetailsFieldNumber = 4;
        private string details_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Details
        {
            get { return details_; }
            set
            {
                details_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ConfigTransformResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ConfigTransformResponse other)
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
            if (FilesTransformed != other.FilesTransformed) return false;
            if (ErrorMessage != other.ErrorMessage) return false;
            if (Details != other.Details) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Success != false) hash ^= Success.GetHashCode();
            if (FilesTransformed != 0) hash ^= FilesTransformed.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
            if (Details.Length != 0) hash ^= Details.GetHashCode();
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
            if (Success != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(Success);
            }
            if (FilesTransformed != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(FilesTransformed);
            }
            if (ErrorMessage.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(ErrorMessage);
            }
            if (Details.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(Details);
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
            if (Success != false)
            {
                size += 1 + 1;
            }
            if (FilesTransformed != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(FilesTransformed);
            }
            if (ErrorMessage.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ErrorMessage);
            }
            if (Details.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(Details);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ConfigTransformResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success != false)
            {
                Success = other.Success;
            }
            if (other.FilesTransformed != 0)
            {
                FilesTransformed = other.FilesTransformed;
            }
            if (other.ErrorMessage.Length != 0)
            {
                ErrorMessage = other.ErrorMessage;
            }
            if (other.Details.Length != 0)
            {
                Details = other.Details;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Success = input.ReadBool();
                        break;
                    }
                    case 16:
                    {
                        FilesTransformed = input.ReadInt32();
                        break;
                    }
                    case 26:
                    {
                        ErrorMessage = input.ReadString();
                        break;
                    }
                    case 34:
                    {
                        Details = input.ReadString();
                        break;
                    }
                }
            }
        }

    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ExecuteHttpRequestResponse : IMessage<ExecuteHttpRequestResponse>
            , IBufferMessage
    {
        private static readonly MessageParser<ExecuteHttpRequestResponse> _parser = new MessageParser<ExecuteHttpRequestResponse>(() => new ExecuteHttpRequestResponse());
        private UnknownFieldSet _unknownFields;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ExecuteHttpRequestResponse> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return AgentReflection.Descriptor.MessageTypes[35]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecuteHttpRequestResponse()
        {
            OnConstruction();
        }

        partial void OnConstruction();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecuteHttpRequestResponse(ExecuteHttpRequestResponse other) : this()
        {
            success_ = other.success_;
            errorMessage_ = other.errorMessage_;
            successMessage_ = other.successMessage_;
            statusCode_ = other.statusCode_;
            elapsedMilliseconds_ = other.elapsedMilliseconds_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ExecuteHttpRequestResponse Clone()
        {
            return new ExecuteHttpRequestResponse(this);
        }

        public const int SuccessFieldNumber = 1;
        private bool success_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Success
        {
            get { return success_; }
            set
            {
                success_ = value;
            }
        }

        public const int ErrorMessageFieldNumber = 2;
        private string errorMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set
            {
                errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int SuccessMessageFieldNumber = 3;
        private string successMessage_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string SuccessMessage
        {
            get { return successMessage_; }
            set
            {
                successMessage_ = ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int StatusCodeFieldNumber = 4;
        private int statusCode_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int StatusCode
        {
            get { return statusCode_; }
            set
            {
                statusCode_ = value;
            }
        }

        public const int ElapsedMillisecondsFieldNumber = 5;
        private long elapsedMilliseconds_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long ElapsedMilliseconds
        {
            get { return elapsedMilliseconds_; }
            set
            {
                elapsedMilliseconds_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ExecuteHttpRequestResponse);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ExecuteHttpRequestResponse other)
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
            if (StatusCode != other.StatusCode) return false;
            if (ElapsedMilliseconds != other.ElapsedMilliseconds) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Success != false) hash ^= Success.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
            if (SuccessMessage.Length != 0) hash ^= SuccessMessage.GetHashCode();
            if (StatusCode != 0) hash ^= StatusCode.GetHashCode();
            if (ElapsedMilliseconds != 0L) hash ^= ElapsedMilliseconds.GetHashCode();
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
            if (Success != false)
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
            if (StatusCode != 0)
            {
                output.WriteRawTag(32);
                output.WriteInt32(StatusCode);
            }
            if (ElapsedMilliseconds != 0L)
            {
                output.WriteRawTag(40);
                output.WriteInt64(ElapsedMilliseconds);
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
            if (Success != false)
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
            if (StatusCode != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(StatusCode);
            }
            if (ElapsedMilliseconds != 0L)
            {
                size += 1 + CodedOutputStream.ComputeInt64Size(ElapsedMilliseconds);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ExecuteHttpRequestResponse other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Success != false)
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
            if (other.StatusCode != 0)
            {
                StatusCode = other.StatusCode;
            }
            if (other.ElapsedMilliseconds != 0L)
            {
                ElapsedMilliseconds = other.ElapsedMilliseconds;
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
            switch(tag)
            {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        Success = input.ReadBool();
                        break;
                    }
                    case 18:
                    {
                        ErrorMessage = input.ReadString();
                        break;
                    }
                    case 26:
                    {
                        SuccessMessage = input.ReadString();
                        break;
                    }
                    case 32:
                    {
                        StatusCode = input.ReadInt32();
                        break;
                    }
                    case 40:
                    {
                        ElapsedMilliseconds = input.ReadInt64();
                        break;
                    }
                }
            }
        }

    }

}
