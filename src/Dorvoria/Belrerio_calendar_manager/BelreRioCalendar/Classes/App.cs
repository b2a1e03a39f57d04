using System.Windows;

namespace BelreRioCalendar
{
    public class App : Application
    {
        public App() : base()
        {
           
        }
    }   
}
