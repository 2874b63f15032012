using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;


namespace TELRARA.Framework.Service.Services
{
    /// <summary>
    /// Establece el tamaño máximo para los servicios REST, para poder aceptar el POST de imágenes correctamente.
    /// </summary>
    public class RestWebServiceHostFactory : WebServiceHostFactory
    {
        #region fields
        /// <summary>
        /// Int32.MaxValue, so large image bodies in POST requests are not rejected by the message
        /// size limit.
        /// </summary>
        private static readonly Int64 MAX_MESSAGE_SIZE = 2147483647;
        #endregion

        #region protected methods
        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAdresses)
        {
            // Every host this factory creates gets the raised limit.
            return new Microsoft.ServiceModel.Web.WebServiceHost2(serviceType, true, baseAdresses) { MaxMessageSize = MAX_MESSAGE_SIZE };
        }
        #endregion
    }
}
