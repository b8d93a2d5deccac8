using GALREVAN.Framework.Entities.Metadata;
using System.Collections.Generic;

namespace GALREVAN.PortalModules.Base.Models
{
    /// <summary>
    /// Propriedades para a criação do componente de módulo das SmartPages
    /// </summary>
    public interface IModuleViewModel
    {
        /// <summary>
        /// Título que aparecerá nos metadados da página e gerar um Header no módulo
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Código do módulo
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// Descrição do módulo presente nos metadados da página e no cabeçalho do módulo
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Nome do controller a chamar
        /// </summary>
        string ModuleName { get; set; }

        /// <summary>
        /// Path do plugin que está a gerar o módulo na SmartPage
        /// </summary>
        string ModulePath { get; set; }

        /// <summary>
        /// Configurações do módulo que aparecerão numa tab do menu de configuração do módulo
        /// </summary>
        List<MetaField> ModuleConfig { get; set; }

        /// <summary>
        /// Meta informação do plugin que será disponibilizada na construção da SmartPage
        /// </summary>
        List<MetaField> PluginData { get; set; }

        /// <summary>
        /// Mensagem de erro do plugin a ser exibido na SmartPage
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Estilo personalizado que será aplicado ao DIV de geração do módulo
        /// </summary>
        string Style { get; set; }

        /// <summary>
        /// Endereço origim que chamou o módulo na SmartPage podendo este ser reencaminhado
        /// </summary>
        string ReturnUrl { get; set; }

        /// <summary>
        /// Identificador se o utilizador é um super user
        /// </summary>
        bool? IsSuperUser { get; set; }

    }
}
