using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
    /// <summary>
    /// Состояние улучшения машины игрока.
    /// </summary>
    #if !SILVERLIGHT
    [Serializable]
    #endif
    public class UpgradeCard : TAbstractBase, TBase
    {

        private double _willInstall;

        /// <summary>
        /// Категория улучшения
        /// </summary>
        public int Category { get; set; }

        /// <summary>
        /// Текущий грейд
        /// </summary>
        public int Grade { get; set; }

        public double WillInstall
        {
            get
            {
                return _willInstall;
            }
            set
            {
                __isset.willInstall = true;
                this._willInstall = value;
            }
        }


        public Isset __isset;
        #if !SILVERLIGHT
        [Serializable]
        #endif
        public struct Isset {
            public bool willInstall;
        }

        public UpgradeCard() {
        }

        public UpgradeCard(int category, int grade) : this() {
            this.Category = category;
            this.Grade = grade;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_category = false;
            bool isset_grade = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.I32) {
                            Category = iprot.ReadI32();
                            isset_category = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            Grade = iprot.ReadI32();
                            isset_grade = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Double) {
                            WillInstall = iprot.ReadDouble();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            if (!isset_category)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_grade)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("UpgradeCard");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "category";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Category);
            oprot.WriteFieldEnd();
            field.Name = "grade";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Grade);
            oprot.WriteFieldEnd();
            if (__isset.willInstall) {
              field.Name = "willInstall";
              field.Type = TType.Double;
              field.ID = 3;
              oprot.WriteFieldBegin(field);
              oprot.WriteDouble(WillInstall);
              oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("UpgradeCard(");
            __sb.Append(", Category: ");
            __sb.Append(this.Category);
            __sb.Append(", Grade: ");
            __sb.Append(this.Grade);
            if (__isset.willInstall) {
              __sb.Append(", WillInstall: ");
              __sb.Append(this.WillInstall);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
