/*
 * Declares the COM-visible contract, under a fixed GUID, through which COM clients reach the proxy
 * class; array payloads travel as plain object parameters and the implementation casts them to
 * object arrays.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;

namespace KactusComBridge
{
        [Guid("0E8202D0-3E51-485D-8F19-36D91AD5B087")]
        [ComVisible(true)]
		public interface IKactusServiceProxy
		{
             /// <summary>
             /// Must be called before any other member, since it builds the channel that every
             /// other call uses.
             /// </summary>
             void Set_Appserver(string host, string port);
             int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
             int Generic(Object pDataIN, out Object pDataOUT);
             DateTime BuscarFechaServidor();
             void ActualizarSalidas(string pStCodProg);
             void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
             int GenerarRMT(Object pDataIN);

             void AsignaEmpresa(Object pDataIN);
             int EjecutarSQL(object pDataIN, out Object pDataOUT, out String pStError);
             int Procesar(object pDataIn, out Object pDataOut, out String pStError);
             int Progreso(object pDataIn, out Object pDataOut, out String pStError);
		}
}
