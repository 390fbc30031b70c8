namespace Intuit.Applications.TI.Engine.Metrics.Payload
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class Metrics {
        
        private MetricEntry[] metricEntryField;
        
        private string cANField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MetricEntry")]
        public MetricEntry[] MetricEntry {
            get {
                return this.metricEntryField;
            }
            set {
                this.metricEntryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CAN {
            get {
                return this.cANField;
            }
            set {
                this.cANField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MetricEntry {
        
        private MetricField[] fieldField;
        
        private MetricEntry[] metricEntry1Field;
        
        private MetricType metricTypeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Field")]
        public MetricField[] Field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MetricEntry")]
        public MetricEntry[] MetricEntry1 {
            get {
                return this.metricEntry1Field;
            }
            set {
                this.metricEntry1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MetricType MetricType {
            get {
                return this.metricTypeField;
            }
            set {
                this.metricTypeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MetricField {
        
        private string fieldNameField;
        
        private string fieldValueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName {
            get {
                return this.fieldNameField;
            }
            set {
                this.fieldNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldValue {
            get {
                return this.fieldValueField;
            }
            set {
                this.fieldValueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum MetricType {
        
        /// <remarks/>
        SubmitMetric,
        
        /// <remarks/>
        ImageMetric,
        
        /// <remarks/>
        ReviewMetric,

        /// <remarks/>
        ReviewEditMetric,

        /// <remarks/>
        ReviewMapMetric,
    }
}
