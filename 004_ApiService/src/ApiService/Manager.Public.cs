using ApiService.Models;
using ApiService.Utility;
using ApiService.Services;
using ApiService.Customers;

namespace ApiService
{
    public partial class Manager
    {
    }
}
