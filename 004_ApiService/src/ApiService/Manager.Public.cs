using ApiService.Exceptions;
using ApiService.Logger;
using ApiService.Models;
using ApiService.Utility;
using ApiService.Utility.Exceptions.Impl;
using ApiService.Validators;
using ApiService.Utility.Exceptions;
using ApiService.Interface;
using User.Models;
using ApiService.Notify;
using ApiService.Translator;
using ApiService.Logger.Impl;
using ApiService.Utility.Exceptions.Attributes;
using ApiService.Ids;
using ApiService.Services;
using ApiService.Customers;

namespace ApiService
{
    public partial class Manager : IApiIotV1, IApiIotV2
    {
    }
}
