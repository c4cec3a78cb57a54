/*
 * Holds a required list of UserAction records and three optional parts: a last UserAction, a
 * BasePaymentInfo and an ExtProfile. It moves them to and from a Thrift protocol. Each optional
 * part has a presence flag in __isset that its setter raises. Write and ToString include an
 * optional part only when its flag is raised and its value is non-null. Read walks fields by ID
 * until the stop marker and hands each nested struct to that type's own Read. It throws if field 1
 * never arrived.
 */
namespace com.selsario.analytics {
	[System.Serializable]
	public class AnalyticsStorage : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
		/// <summary>
		/// A fresh instance has all three flags false. Only the property setters, or a direct
		/// assignment to __isset, turn them on.
		/// </summary>
		[System.Serializable]
		public struct Isset {
			public bool lastAction;
			public bool paymentBase;
			public bool extProfile;
		}

		private UserAction _lastAction;
		private BasePaymentInfo _paymentBase;
		private ExtProfile _extProfile;

		/// <summary>
		/// This is required field 1, and no flag tracks it. Write reads its Count without a null
		/// test, so it must be assigned before Write.
		/// </summary>
		public System.Collections.Generic.List<UserAction> MonetizationAction { get; set; }

		public UserAction LastAction {
			get {
				return this._lastAction;
			}
			set {
				// The flag rises even when the value is null. Write still leaves the field out
				// then, because it also tests for null; the same holds for the other two setters.
				this.__isset.lastAction = true;
				this._lastAction = value;
			}
		}

		public BasePaymentInfo PaymentBase {
			get {
				return this._paymentBase;
			}
			set {
				this.__isset.paymentBase = true;
				this._paymentBase = value;
			}
		}

		public ExtProfile ExtProfile {
			get {
				return this._extProfile;
			}
			set {
				this.__isset.extProfile = true;
				this._extProfile = value;
			}
		}

		public Isset __isset;

		public AnalyticsStorage() {
		}

		public AnalyticsStorage(System.Collections.Generic.List<UserAction> monetizationAction) : this() {
			this.MonetizationAction = monetizationAction;
		}

		public void Read(Thrift.Protocol.TProtocol iprot) {
			// A field 1 with a wire type other than List is skipped and leaves this false, so the
			// read ends in the exception below.
			bool isset_monetizationAction = false;
			iprot.ReadStructBegin();
			while (true) {
				Thrift.Protocol.TField field = iprot.ReadFieldBegin();
				if (field.Type == Thrift.Protocol.TType.Stop) {
					break;
				}
				// Fields may arrive in any order. A repeated ID overwrites the earlier value.
				// Unknown IDs fall to the default branch and are skipped, so extra fields do not
				// stop the read.
				switch (field.ID) {
					case 1:
						if (field.Type == Thrift.Protocol.TType.List) {
							{
								// A fresh list replaces any earlier one, so a repeated field 1
								// keeps only the last list. A list header with count 0 still
								// counts as present.
								this.MonetizationAction = new System.Collections.Generic.List<UserAction>();
								Thrift.Protocol.TList _list3 = iprot.ReadListBegin();
								for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
								{
									UserAction _elem5 = new UserAction();
									_elem5.Read(iprot);
									this.MonetizationAction.Add(_elem5);
								}
								iprot.ReadListEnd();
							}
							isset_monetizationAction = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.Struct) {
							// Assigning through the property raises __isset.lastAction before the
							// nested Read fills the object.
							this.LastAction = new UserAction();
							this.LastAction.Read(iprot);
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == Thrift.Protocol.TType.Struct) {
							this.PaymentBase = new BasePaymentInfo();
							this.PaymentBase.Read(iprot);
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == Thrift.Protocol.TType.Struct) {
							this.ExtProfile = new ExtProfile();
							this.ExtProfile.Read(iprot);
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			// The check runs only after the stop marker, so the struct's bytes are fully consumed
			// before the throw.
			if (!isset_monetizationAction) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
		}

		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("AnalyticsStorage");
			oprot.WriteStructBegin(struc);
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "monetizationAction";
			field.Type = Thrift.Protocol.TType.List;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			// The element type is always declared as Struct. With two actions this writes a header
			// of Struct and count 2, followed by the two UserAction bodies.
			oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.MonetizationAction.Count));
			foreach (UserAction _iter6 in this.MonetizationAction)
			{
				_iter6.Write(oprot);
			}
			oprot.WriteListEnd();
			oprot.WriteFieldEnd();
			if (LastAction != null && __isset.lastAction) {
				field.Name = "lastAction";
				field.Type = Thrift.Protocol.TType.Struct;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				this.LastAction.Write(oprot);
				oprot.WriteFieldEnd();
			}
			if (PaymentBase != null && __isset.paymentBase) {
				field.Name = "paymentBase";
				field.Type = Thrift.Protocol.TType.Struct;
				field.ID = 3;
				oprot.WriteFieldBegin(field);
				this.PaymentBase.Write(oprot);
				oprot.WriteFieldEnd();
			}
			if (ExtProfile != null && __isset.extProfile) {
				field.Name = "extProfile";
				field.Type = Thrift.Protocol.TType.Struct;
				field.ID = 4;
				oprot.WriteFieldBegin(field);
				this.ExtProfile.Write(oprot);
				oprot.WriteFieldEnd();
			}
			// The stop marker is what ends the field loop in Read.
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("AnalyticsStorage(");
			// This appends the list object itself, so the text shows the list's own ToString
			// rather than its items.
			__sb.Append(", MonetizationAction: ");
			__sb.Append(this.MonetizationAction);
			if (LastAction != null && __isset.lastAction) {
			__sb.Append(", LastAction: ");
			__sb.Append(this.LastAction== null ? "<null>" : LastAction.ToString());
			}
			if (PaymentBase != null && __isset.paymentBase) {
			__sb.Append(", PaymentBase: ");
			__sb.Append(this.PaymentBase== null ? "<null>" : PaymentBase.ToString());
			}
			if (ExtProfile != null && __isset.extProfile) {
			__sb.Append(", ExtProfile: ");
			__sb.Append(this.ExtProfile== null ? "<null>" : ExtProfile.ToString());
			}
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
