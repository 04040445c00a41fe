/*
 * Base class for bindable objects that both raises property-change notifications and answers
 * per-property validation queries. Subclasses call RaisePropertyChanged from their setters. A
 * binding that asks for errors goes through the indexer, which runs the DataAnnotations attributes
 * declared on that one property and returns their messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BelbeRio.Utility
{
    /// <summary>
    /// 通知对象类,实现界面绑定和属性验证；
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知UI属性绑定的某个属性值已发生改变
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        public void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 实现IDataErrorInfo中的Error
        /// </summary>
        public string Error
        {
            // An empty string means the object reports no object-level error; all errors come from
            // the per-property indexer.
            get { return ""; }
        }

        /// <summary>
        /// 根据属性列名获取该属性的错误提示信息
        /// </summary>
        /// <param name="columnName">属性名称</param>
        /// <returns>检验报错的返回值</returns>
        public string this[string columnName]
        {
            // Validates only the property named by columnName against its current value; other
            // properties are not checked here.
            get
            {
                //使用.Net Validator类，对要验证的类型实例或者属性进行验证的方法的集合。此方法强制实施在该类型中定义的 System.ComponentModel.DataAnnotations.ValidationAttribute 特性。若要验证所有属性，则需使用 System.ComponentModel.DataAnnotations.Validator.TryValidateObject(System.Object,System.ComponentModel.DataAnnotations.ValidationContext,System.Collections.Generic.IList{System.ComponentModel.DataAnnotations.ValidationResult})方法。
                var _Context = new ValidationContext(this, null, null) { MemberName = columnName };
                List<ValidationResult> _Result = new List<ValidationResult>();
                // The property is found by reflection on the runtime type, so a columnName with no
                // matching public property makes GetProperty return null and the GetValue call
                // throw.
                Validator.TryValidateProperty(this.GetType().GetProperty(columnName).GetValue(this, null), _Context, _Result);
                if (_Result.Count > 0)
                {
                    // With two failing attributes, for example Required and StringLength, the two
                    // messages are joined into one string on separate lines.
                    return string.Join(Environment.NewLine, _Result.Select(r => r.ErrorMessage).ToArray());
                }

                // An empty string tells the binding that the property is valid.
                return string.Empty;
            }
        }

        /// <summary>
        /// 是能有效使用
        /// </summary>
        public virtual bool IsValid { get; set; }
    }
}
