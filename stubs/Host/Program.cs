namespace Obvodor.Host
{
    static class Program { static void Main(string[] args) { } }
}
