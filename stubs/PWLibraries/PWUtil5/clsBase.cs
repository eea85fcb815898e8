// Replacement for the host library PWUtil5 (it can't be had): the base classes of the add-in's objects.
using System;
using PWID.Enumerations;
using PWID.Interfaces;

namespace PWUtil5
{
    /// <summary>
    /// Disposable base: derived classes release their resources in Dispose(bool).
    /// </summary>
    public class clsBase : IDisposable
    {
        #region IDisposable Members
        /// <summary>
        /// Releases the object's resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources; managed ones too when disposing is true.
        /// </summary>
        protected virtual bool Dispose(bool disposing)
        {
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Disposable base that describes itself to the host through protected virtual properties.
    /// </summary>
    public class clsPWBase : clsBase, IQuaneVelDescriptor
    {
        #region Internal Vars
        private readonly string m_Id = clsGuid.GetGuid(true);
        #endregion

        #region Properties
        /// <summary>
        /// Id of the object; a new GUID unless overridden.
        /// </summary>
        protected virtual string IQuaneVelDescriptor_id { get { return m_Id; } }

        /// <summary>
        /// Kind of the object.
        /// </summary>
        protected virtual QuaneVelEnumObjectTyp IQuaneVelDescriptor_ObjectTyp { get { return default(QuaneVelEnumObjectTyp); } }

        /// <summary>
        /// Name of the object; its class name unless overridden.
        /// </summary>
        protected virtual string IQuaneVelInfomation_Name { get { return GetType().Name; } }

        /// <summary>
        /// Description of the object; empty unless overridden.
        /// </summary>
        protected virtual string IQuaneVelInfomation_Description { get { return ""; } }
        #endregion

        #region IQuaneVelDescriptor Members
        string IQuaneVelDescriptor.Id { get { return IQuaneVelDescriptor_id; } }

        QuaneVelEnumObjectTyp IQuaneVelDescriptor.ObjectTyp { get { return IQuaneVelDescriptor_ObjectTyp; } }

        string IQuaneVelDescriptor.Name { get { return IQuaneVelInfomation_Name; } }

        string IQuaneVelDescriptor.Description { get { return IQuaneVelInfomation_Description; } }
        #endregion
    }
}
