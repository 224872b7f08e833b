/* Stand-in for Windows' kernel32.dll off Windows: CreateFileW alone, the one call that Program.cs makes.
   It opens the file through Mono's own file layer, whose handles FileStream takes, and leaves the Win32 error in errno. */
#include <errno.h>
#include <stdint.h>
void* mono_get_corlib(void);
void* mono_class_from_name(void* image,const char* nameSpace,const char* name);
void* mono_method_desc_new(const char* description,int includeNamespace);
void* mono_method_desc_search_in_class(void* description,void* klass);
void* mono_domain_get(void);
void* mono_string_new_utf16(void* domain,const uint16_t* text,int32_t length);
void* mono_runtime_invoke(void* method,void* object,void** parameters,void** exception);
void* mono_object_unbox(void* object);
intptr_t CreateFileW(const uint16_t* path,uint32_t access,uint32_t shareMode,void* securityAttributes,uint32_t disposition,uint32_t flags,void* templateFile)
{
    static void* open;
    if(!open)
    {
        void* monoIO=mono_class_from_name(mono_get_corlib(),"System.IO","MonoIO");
        open=mono_method_desc_search_in_class(mono_method_desc_new("System.IO.MonoIO:Open(string,System.IO.FileMode,System.IO.FileAccess,System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)",1),monoIO);
    }
    int32_t length=0;
    while(path[length])
    {
        length++;
    }
    int32_t mode=disposition;
    int32_t fileAccess=(access&0x80000000U?1:0)|(access&0x40000000U?2:0);
    int32_t share=shareMode;
    int32_t options=0;
    int32_t error=0;
    void* parameters[]={mono_string_new_utf16(mono_domain_get(),path,length),&mode,&fileAccess,&share,&options,&error};
    intptr_t handle=*(intptr_t*)mono_object_unbox(mono_runtime_invoke(open,0,parameters,0));
    errno=error;
    return handle;
}
