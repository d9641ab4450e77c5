/*
 * Defines ExecuteHttpRequestRequest, a protobuf message of sixteen scalar fields: deployment
 * identifiers, then the URL, method, headers as one JSON string, body, auth values, timeout,
 * expected status codes and three flags of an HTTP call. Every field has a default of empty
 * string, 0 or false, and serialization, size calculation, hashing and merging all treat a default
 * as absent, so such a field is never put on the wire. Parsing runs through Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom, and writing runs through WriteTo into
 * InternalWriteTo. CalculateSize must agree byte for byte with what InternalWriteTo emits. Tags
 * this class does not handle are kept in _unknownFields and written back out after the known
 * fields.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace prireNo
{
    /// <summary>
    /// Debugger windows show the message through ToString, which renders it as JSON; nq drops the
    /// surrounding quotes.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class ExecuteHttpRequestRequest : pb::IMessage<ExecuteHttpRequestRequest>
        , pb::IBufferMessage
    {
        /// <summary>
        /// Shared parser whose factory makes an empty instance that parsing then fills through
        /// InternalMergeFrom.
        /// </summary>
        private static readonly pb::MessageParser<ExecuteHttpRequestRequest> _parser = new pb::MessageParser<ExecuteHttpRequestRequest>(() => new ExecuteHttpRequestRequest());
        /// <summary>
        /// Holds fields read from input whose tags this class does not handle; it stays null until
        /// the first such field arrives, which is why every use either checks for null or goes
        /// through UnknownFieldSet helpers that take a null set.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<ExecuteHttpRequestRequest> Parser { get { return _parser; } }

        /// <summary>
        /// Static, so callers can reach the schema metadata without an instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
            // Looks the descriptor up by its position, 34, in AgentReflection's message list; that
            // index and this class have to stay in step.
            get { return AgentReflection.Descriptor.MessageTypes[34]; }
        }

        /// <summary>
        /// Explicit interface implementation so code holding only an IMessage reaches the same
        /// static descriptor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ExecuteHttpRequestRequest() {
        }
        /// <summary>
        /// Copy constructor behind Clone. Each field is assigned directly, since strings are
        /// immutable and sharing them is enough, while the unknown field set is cloned so that
        /// merging into the copy leaves the original's set untouched.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ExecuteHttpRequestRequest(ExecuteHttpRequestRequest other) : this() {
            thumbprint_ = other.thumbprint_;
            deploymentId_ = other.deploymentId_;
            releaseVersion_ = other.releaseVersion_;
            projectName_ = other.projectName_;
            url_ = other.url_;
            method_ = other.method_;
            headersJson_ = other.headersJson_;
            body_ = other.body_;
            authType_ = other.authType_;
            authUsername_ = other.authUsername_;
            authSecret_ = other.authSecret_;
            timeoutSeconds_ = other.timeoutSeconds_;
            expectedStatusCodes_ = other.expectedStatusCodes_;
            failOnNonSuccess_ = other.failOnNonSuccess_;
            captureResponseBody_ = other.captureResponseBody_;
            logRequestBody_ = other.logRequestBody_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ExecuteHttpRequestRequest Clone() {
            return new ExecuteHttpRequestRequest(this);
        }

        /// <summary>
        /// A field number forms the upper bits of its wire tag: the tag is the number shifted left
        /// by 3 plus the wire type, so field 1 with type 2 (length-delimited) becomes 10, the value
        /// InternalWriteTo writes and InternalMergeFrom matches.
        /// </summary>
        public const int ThumbprintFieldNumber = 1;
        /// <summary>
        /// Starts as the empty string, the protobuf default, so a fresh instance writes nothing for
        /// this field.
        /// </summary>
        private string thumbprint_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string Thumbprint {
            get { return thumbprint_; }
            set {
                // CheckNotNull throws ArgumentNullException on null, which keeps every string
                // field non-null; the bare Length checks in GetHashCode, InternalWriteTo,
                // CalculateSize and MergeFrom rely on that.
                thumbprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int DeploymentIdFieldNumber = 2;
        /// <summary>
        /// 0 counts as unset: it is neither written nor merged, so a receiver cannot tell a
        /// DeploymentId of 0 from one that was never sent.
        /// </summary>
        private int deploymentId_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int DeploymentId {
            get { return deploymentId_; }
            set {
                deploymentId_ = value;
            }
        }

        public const int ReleaseVersionFieldNumber = 3;
        private string releaseVersion_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ReleaseVersion {
            get { return releaseVersion_; }
            set {
                releaseVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int ProjectNameFieldNumber = 4;
        private string projectName_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ProjectName {
            get { return projectName_; }
            set {
                projectName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int UrlFieldNumber = 5;
        private string url_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string Url {
            get { return url_; }
            set {
                url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int MethodFieldNumber = 6;
        private string method_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string Method {
            get { return method_; }
            set {
                method_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int HeadersJsonFieldNumber = 7;
        /// <summary>
        /// Carried as one plain string; nothing in this class parses it or checks that it is JSON.
        /// </summary>
        private string headersJson_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string HeadersJson {
            get { return headersJson_; }
            set {
                headersJson_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int BodyFieldNumber = 8;
        private string body_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string Body {
            get { return body_; }
            set {
                body_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int AuthTypeFieldNumber = 9;
        private string authType_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string AuthType {
            get { return authType_; }
            set {
                authType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int AuthUsernameFieldNumber = 10;
        private string authUsername_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string AuthUsername {
            get { return authUsername_; }
            set {
                authUsername_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int AuthSecretFieldNumber = 11;
        private string authSecret_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string AuthSecret {
            get { return authSecret_; }
            set {
                authSecret_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int TimeoutSecondsFieldNumber = 12;
        /// <summary>
        /// The setter takes any int, including 0 and negatives, unchanged; 0 is the unset default
        /// and is not written.
        /// </summary>
        private int timeoutSeconds_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int TimeoutSeconds {
            get { return timeoutSeconds_; }
            set {
                timeoutSeconds_ = value;
            }
        }

        public const int ExpectedStatusCodesFieldNumber = 13;
        /// <summary>
        /// Held as free text; this class applies no format to it and only compares, hashes and
        /// serializes it.
        /// </summary>
        private string expectedStatusCodes_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ExpectedStatusCodes {
            get { return expectedStatusCodes_; }
            set {
                expectedStatusCodes_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public const int FailOnNonSuccessFieldNumber = 14;
        /// <summary>
        /// false is the default, so only true ever reaches the wire, and a merge cannot turn a true
        /// back to false.
        /// </summary>
        private bool failOnNonSuccess_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool FailOnNonSuccess {
            get { return failOnNonSuccess_; }
            set {
                failOnNonSuccess_ = value;
            }
        }

        public const int CaptureResponseBodyFieldNumber = 15;
        private bool captureResponseBody_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool CaptureResponseBody {
            get { return captureResponseBody_; }
            set {
                captureResponseBody_ = value;
            }
        }

        /// <summary>
        /// Field 16 is the first number that needs a two-byte tag: (16 &lt;&lt; 3) | 0 = 128, which
        /// as a varint becomes the bytes 128 and 1.
        /// </summary>
        public const int LogRequestBodyFieldNumber = 16;
        private bool logRequestBody_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool LogRequestBody {
            get { return logRequestBody_; }
            set {
                logRequestBody_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as ExecuteHttpRequestRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(ExecuteHttpRequestRequest other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Thumbprint != other.Thumbprint) return false;
            if (DeploymentId != other.DeploymentId) return false;
            if (ReleaseVersion != other.ReleaseVersion) return false;
            if (ProjectName != other.ProjectName) return false;
            if (Url != other.Url) return false;
            if (Method != other.Method) return false;
            if (HeadersJson != other.HeadersJson) return false;
            if (Body != other.Body) return false;
            if (AuthType != other.AuthType) return false;
            if (AuthUsername != other.AuthUsername) return false;
            if (AuthSecret != other.AuthSecret) return false;
            if (TimeoutSeconds != other.TimeoutSeconds) return false;
            if (ExpectedStatusCodes != other.ExpectedStatusCodes) return false;
            if (FailOnNonSuccess != other.FailOnNonSuccess) return false;
            if (CaptureResponseBody != other.CaptureResponseBody) return false;
            if (LogRequestBody != other.LogRequestBody) return false;
            // The static object Equals copes with either set being null, and two null sets count
            // as equal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // Starts at 1 and XORs in only the fields that differ from their default, so a message
            // with all defaults and no unknown fields hashes to 1. Equal messages set the same
            // fields to the same values, so they always hash alike.
            int hash = 1;
            if (Thumbprint.Length != 0) hash ^= Thumbprint.GetHashCode();
            if (DeploymentId != 0) hash ^= DeploymentId.GetHashCode();
            if (ReleaseVersion.Length != 0) hash ^= ReleaseVersion.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
            if (Url.Length != 0) hash ^= Url.GetHashCode();
            if (Method.Length != 0) hash ^= Method.GetHashCode();
            if (HeadersJson.Length != 0) hash ^= HeadersJson.GetHashCode();
            if (Body.Length != 0) hash ^= Body.GetHashCode();
            if (AuthType.Length != 0) hash ^= AuthType.GetHashCode();
            if (AuthUsername.Length != 0) hash ^= AuthUsername.GetHashCode();
            if (AuthSecret.Length != 0) hash ^= AuthSecret.GetHashCode();
            if (TimeoutSeconds != 0) hash ^= TimeoutSeconds.GetHashCode();
            if (ExpectedStatusCodes.Length != 0) hash ^= ExpectedStatusCodes.GetHashCode();
            if (FailOnNonSuccess != false) hash ^= FailOnNonSuccess.GetHashCode();
            if (CaptureResponseBody != false) hash ^= CaptureResponseBody.GetHashCode();
            if (LogRequestBody != false) hash ^= LogRequestBody.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            // Renders the message as JSON through the library's diagnostic formatter, the same
            // text the debugger display shows.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
            // Hands the stream to the buffer-based writer, which calls InternalWriteTo below.
            output.WriteRawMessage(this);
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            if (Thumbprint.Length != 0) {
                output.WriteRawTag(10);
                output.WriteString(Thumbprint);
            }
            if (DeploymentId != 0) {
                output.WriteRawTag(16);
                output.WriteInt32(DeploymentId);
            }
            if (ReleaseVersion.Length != 0) {
                output.WriteRawTag(26);
                output.WriteString(ReleaseVersion);
            }
            if (ProjectName.Length != 0) {
                output.WriteRawTag(34);
                output.WriteString(ProjectName);
            }
            if (Url.Length != 0) {
                output.WriteRawTag(42);
                output.WriteString(Url);
            }
            if (Method.Length != 0) {
                output.WriteRawTag(50);
                output.WriteString(Method);
            }
            if (HeadersJson.Length != 0) {
                output.WriteRawTag(58);
                output.WriteString(HeadersJson);
            }
            if (Body.Length != 0) {
                output.WriteRawTag(66);
                output.WriteString(Body);
            }
            if (AuthType.Length != 0) {
                output.WriteRawTag(74);
                output.WriteString(AuthType);
            }
            if (AuthUsername.Length != 0) {
                output.WriteRawTag(82);
                output.WriteString(AuthUsername);
            }
            if (AuthSecret.Length != 0) {
                output.WriteRawTag(90);
                output.WriteString(AuthSecret);
            }
            if (TimeoutSeconds != 0) {
                output.WriteRawTag(96);
                output.WriteInt32(TimeoutSeconds);
            }
            if (ExpectedStatusCodes.Length != 0) {
                output.WriteRawTag(106);
                output.WriteString(ExpectedStatusCodes);
            }
            if (FailOnNonSuccess != false) {
                output.WriteRawTag(112);
                output.WriteBool(FailOnNonSuccess);
            }
            if (CaptureResponseBody != false) {
                output.WriteRawTag(120);
                output.WriteBool(CaptureResponseBody);
            }
            if (LogRequestBody != false) {
                // The two bytes are the varint form of 128: the first holds the low seven bits,
                // which are 0, with the continuation bit set, giving 128, and the second holds the
                // remaining 1.
                output.WriteRawTag(128, 1);
                output.WriteBool(LogRequestBody);
            }
            if (_unknownFields != null) {
                // Unknown fields go last, after all known ones, in the form they were read.
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            // Mirrors InternalWriteTo branch for branch; if the two drift apart, length prefixes
            // built from this size no longer match the bytes written. Each field costs its tag
            // plus its encoded value: a Url of 8 ASCII characters costs 1 tag byte, 1 length byte
            // and 8 data bytes, 10 in all.
            int size = 0;
            if (Thumbprint.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Thumbprint);
            }
            if (DeploymentId != 0) {
                // ComputeInt32Size sign-extends negatives to 10 bytes, so a DeploymentId of -1
                // adds 11 bytes to the total while a DeploymentId of 1 adds 2.
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(DeploymentId);
            }
            if (ReleaseVersion.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(ReleaseVersion);
            }
            if (ProjectName.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (Url.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
            }
            if (Method.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Method);
            }
            if (HeadersJson.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(HeadersJson);
            }
            if (Body.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Body);
            }
            if (AuthType.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(AuthType);
            }
            if (AuthUsername.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(AuthUsername);
            }
            if (AuthSecret.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(AuthSecret);
            }
            if (TimeoutSeconds != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(TimeoutSeconds);
            }
            if (ExpectedStatusCodes.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(ExpectedStatusCodes);
            }
            if (FailOnNonSuccess != false) {
                // A bool costs a one-byte tag plus one varint byte.
                size += 1 + 1;
            }
            if (CaptureResponseBody != false) {
                size += 1 + 1;
            }
            if (LogRequestBody != false) {
                // Field 16 needs the two-byte tag 128, 1, so it costs 2 plus the value byte, 3 in
                // all.
                size += 2 + 1;
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(ExecuteHttpRequestRequest other) {
            if (other == null) {
                return;
            }
            if (other.Thumbprint.Length != 0) {
                Thumbprint = other.Thumbprint;
            }
            if (other.DeploymentId != 0) {
                DeploymentId = other.DeploymentId;
            }
            if (other.ReleaseVersion.Length != 0) {
                ReleaseVersion = other.ReleaseVersion;
            }
            if (other.ProjectName.Length != 0) {
                ProjectName = other.ProjectName;
            }
            if (other.Url.Length != 0) {
                Url = other.Url;
            }
            if (other.Method.Length != 0) {
                Method = other.Method;
            }
            if (other.HeadersJson.Length != 0) {
                HeadersJson = other.HeadersJson;
            }
            if (other.Body.Length != 0) {
                Body = other.Body;
            }
            if (other.AuthType.Length != 0) {
                AuthType = other.AuthType;
            }
            if (other.AuthUsername.Length != 0) {
                AuthUsername = other.AuthUsername;
            }
            if (other.AuthSecret.Length != 0) {
                AuthSecret = other.AuthSecret;
            }
            if (other.TimeoutSeconds != 0) {
                TimeoutSeconds = other.TimeoutSeconds;
            }
            if (other.ExpectedStatusCodes.Length != 0) {
                ExpectedStatusCodes = other.ExpectedStatusCodes;
            }
            if (other.FailOnNonSuccess != false) {
                FailOnNonSuccess = other.FailOnNonSuccess;
            }
            if (other.CaptureResponseBody != false) {
                CaptureResponseBody = other.CaptureResponseBody;
            }
            if (other.LogRequestBody != false) {
                LogRequestBody = other.LogRequestBody;
            }
            // The unknown fields of both messages are combined rather than replaced.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
            // Reads the stream through InternalMergeFrom; any value read for a field overwrites
            // what this instance already holds.
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                // Wire type 4 marks the end of a group; returning here gives control back to the
                // reader of the enclosing group.
                if ((tag & 7) == 4) {
                    return;
                }
                switch (tag) {
                default:
                    // An unrecognized tag has its whole value read and stored, so writing the
                    // message again keeps it.
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10: {
                    Thumbprint = input.ReadString();
                    break;
                }
                case 16: {
                    DeploymentId = input.ReadInt32();
                    break;
                }
                case 26: {
                    ReleaseVersion = input.ReadString();
                    break;
                }
                case 34: {
                    ProjectName = input.ReadString();
                    break;
                }
                case 42: {
                    Url = input.ReadString();
                    break;
                }
                case 50: {
                    Method = input.ReadString();
                    break;
                }
                case 58: {
                    HeadersJson = input.ReadString();
                    break;
                }
                case 66: {
                    Body = input.ReadString();
                    break;
                }
                case 74: {
                    AuthType = input.ReadString();
                    break;
                }
                case 82: {
                    AuthUsername = input.ReadString();
                    break;
                }
                case 90: {
                    AuthSecret = input.ReadString();
                    break;
                }
                case 96: {
                    TimeoutSeconds = input.ReadInt32();
                    break;
                }
                case 106: {
                    ExpectedStatusCodes = input.ReadString();
                    break;
                }
                case 112: {
                    FailOnNonSuccess = input.ReadBool();
                    break;
                }
                case 120: {
                    CaptureResponseBody = input.ReadBool();
                    break;
                }
                // ReadTag returns the decoded varint, so the two-byte tag 128, 1 arrives here as
                // the single value 128.
                case 128: {
                    LogRequestBody = input.ReadBool();
                    break;
                }
                }
            }
        }
    }
}
