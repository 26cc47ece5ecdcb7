using Castle.Windsor;

// ReSharper disable once CheckNamespace
namespace Jalvivex.Config
{
    /*!
    \brief Провайдер компонент для IoC контейнера для подключения к другим сервисам

    Отвечает за установку необходимых:
    * Лоадеров
    * Реадеров
    * Хелперов
    * и т.д.
    * 
    * для связи с другими сервисами в рамках данного домена 
    **/
    public interface IConnectorInstaller
    {
        /// <summary>
        /// Сторедж
        /// </summary>
        /// <param name="container">контейнер, которому предназначаются компоненты для установки</param>
        void InstallCore(IWindsorContainer container);

        /// <summary>
        /// Сообщение в сообщение
        /// </summary>
        /// <param name="container">контейнер, которому предназначаются компоненты для установки</param>
        void InstallTransport(IWindsorContainer container);
    }
}
